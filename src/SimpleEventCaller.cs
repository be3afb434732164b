/*
 * Fires a named EventManager event, and also invokes the EventManager method of that name through
 * Unity's Invoke with no delay.
 */
using UnityEngine;

public class SimpleEventCaller : MonoBehaviour
{
    public void CallEvent(string callEvent)
    {
        EventManager.Trigger(callEvent);
        EventManager.main.Invoke(callEvent, 0);
    }
}
