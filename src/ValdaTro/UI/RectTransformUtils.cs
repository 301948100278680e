/*
 * Tests whether a screen position hits one particular GameObject. One overload casts through every
 * raycaster on the current EventSystem, and the other through only the canvas's GraphicRaycaster.
 * Both scan the hit list for the exact target object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace ValdaTro.UI
{
    public class RectTransformUtils
    {

        public static bool IsPointerOverObject(Vector2 pos, GameObject target)
        {

            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = pos;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            foreach (RaycastResult result in results)
            {
                // Only the object itself matches; a hit on one of its children or on an object
                // drawn in front of it does not count.
                if (result.gameObject == target)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsPointerOverObject(Canvas canvas, Vector2 pos, GameObject target)
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = pos;

            // The canvas must carry a GraphicRaycaster; only graphics under that canvas are tested
            // here.
            GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
            List<RaycastResult> results = new List<RaycastResult>();
            uiRaycaster.Raycast(eventDataCurrentPosition, results);

            foreach (RaycastResult result in results)
            {
                if (result.gameObject == target)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
