/*
 * Lets a move along an arrow edge pass only in the arrow's own direction, and only while passes
 * remain.
 */
using UnityEngine;

public class ArrowSegment : Segment
{
    public override bool CanGo(Vector2 startPoint, Vector2 endPoint)
    {
        if (!existPath)
        {
            return false;
        }

        var deltaFrom = this.endPoint - this.startPoint;
        var deltaTo = endPoint - startPoint;
        // A positive dot product means the two directions are less than 90 degrees apart.
        return deltaFrom.x * deltaTo.x + deltaFrom.y * deltaTo.y > 0;
    }
}
