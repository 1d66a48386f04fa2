/*
 * Adapts a delegate to IEventListener<T> so it can be added to or removed from the shared
 * GameEvents<T> for its event type.
 */
using System;
using UnityEngine;

public class EventListener<T> : IEventListener<T>
{
    Action<T> m_event;
    public EventListener(Action<T> pEvent)
    {
        m_event = pEvent;
    }
    public void OnEvent(T pEvent) 
    {
        m_event.Invoke(pEvent);
    }

    public void Register()
    {
        GameEvents<T>.Instance.Register(this);
    }

    public void Unregister()
    {
        GameEvents<T>.Instance.Unregister(this);
    }
}   
