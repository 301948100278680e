/*
 * A segment with two sprites: it switches to the full sprite only when its pass count reaches
 * capacity, and back on any erase.
 */
using UnityEngine;

public class DoubleSegment : Segment
{
    [Header("Double Segment setting"), SerializeField]
    Sprite segmentSprite;
    [SerializeField]
    Sprite fullSegmentSprite;
    
    public override void Fill()
    {
        if (existPath)
        {
            pathCount++;
            if (pathCount == capacity)
            {
                mImage.sprite = fullSegmentSprite;
            }

            mImage.color = fillColor;
        }
    }
    
    public override void Erase()
    {
        if (pathCount > 0)
        {
            pathCount--;
            mImage.sprite = segmentSprite;
            // The fill color stays while any pass remains; only the last erase restores the idle
            // color.
            if (pathCount == 0)
            {
                mImage.color = idleColor;
            }
        }
    }
}
