/*
 * Reports whether the mouse pointer is over anything hit by the current EventSystem's raycasters.
 * One static result list is reused across calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemUtility
{
    private static List<RaycastResult> m_clickRaycast = new List<RaycastResult>();
    public static bool IsPointerOverUIElement()
    {
        // The position comes from the legacy Input manager's mouse position.
        var clickData = new PointerEventData(eventSystem: EventSystem.current)
        {
            position = Input.mousePosition
        };
        EventSystem.current.RaycastAll(clickData, m_clickRaycast);
        return m_clickRaycast.Count > 0;
    }
    
}
