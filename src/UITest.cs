/*
 * Re-sends pointer down, up and click events to the other objects under the pointer, so objects
 * behind the one that received the event react to it as well.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UITest : MonoBehaviour, IPointerDownHandler, IPointerUpHandler ,IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        PassEvent<IPointerClickHandler>(eventData, ExecuteEvents.pointerClickHandler);
        // A click also runs ISubmitHandler on those objects, with the pointer data as the event
        // data.
        PassEvent<ISubmitHandler>(eventData, ExecuteEvents.submitHandler);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PassEvent<IPointerDownHandler>(eventData, ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PassEvent<IPointerUpHandler>(eventData, ExecuteEvents.pointerUpHandler);
    }
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
    {
        List<RaycastResult> results = new List<RaycastResult>();
        // RaycastAll collects every hit under the pointer position, not just the top one.
        EventSystem.current.RaycastAll(data, results);

        GameObject current = data.pointerCurrentRaycast.gameObject;
        for (int i = 0; i < results.Count; i++)
        {
            // Skips the object the event system already delivered to, and this one, whose handlers
            // would pass the event on again.
            if (current != results[i].gameObject && gameObject != results[i].gameObject)
            {
                // Execute calls handlers only on that exact object and does not pass the event up
                // to its parents.
                ExecuteEvents.Execute(results[i].gameObject, data, function);
            }
        }
    }
}
