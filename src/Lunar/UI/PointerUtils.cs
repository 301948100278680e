/*
 * Answers whether a screen point lands on anything the event system can hit. One overload casts
 * from the current mouse position through every raycaster registered with the current EventSystem.
 * The other casts from a given point through only the GraphicRaycaster on one canvas.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Lunar.UI
{
    public class PointerUtils
    {
        public static bool IsPointerOverUIObject()
        {
            // Any hit counts, whatever object it is, so the result is true as soon as the list is
            // non-empty.
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }

        public static bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = screenPosition;
            // The canvas must carry a GraphicRaycaster; only graphics under that canvas are
            // tested.
            GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();

            List<RaycastResult> results = new List<RaycastResult>();
            uiRaycaster.Raycast(eventDataCurrentPosition, results);

            return results.Count > 0;
        }
    }
}
