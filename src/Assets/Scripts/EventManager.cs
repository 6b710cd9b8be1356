/*
 * Keeps one UnityEvent per event name. Listening creates the event on first use and triggering
 * invokes its listeners. Stopping or triggering an unknown name does nothing.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class EventManager : Singleton<EventManager> {
    /// <summary>
    /// All listeners of one name share a single UnityEvent, so one Invoke in TriggerEvent calls
    /// every one of them.
    /// </summary>
    Dictionary<string, UnityEvent> eventDictionary = new Dictionary<string, UnityEvent>();

    public void StartListening(string eventName, UnityAction listener) {
        UnityEvent thisEvent;
        if (!eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent = new UnityEvent();
            eventDictionary.Add(eventName, thisEvent);
        }
        thisEvent.AddListener(listener);
    }

    public void StopListening(string eventName, UnityAction listener) {
        UnityEvent thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.RemoveListener(listener);
        }
    }

    public void TriggerEvent(string eventName) {
        UnityEvent thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.Invoke();
        }
    }
}
