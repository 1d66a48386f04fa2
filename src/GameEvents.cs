/*
 * Dispatches events of type T to registered listeners through one lazily created instance per T,
 * because each closed generic type has its own static field. Fire logs the event and then calls
 * each listener in registration order.
 */
using System.Collections.Generic;
using DependencyInjection;
public class GameEvents<T>
{
    static GameEvents<T> m_instance;
    List<IEventListener<T>> m_eventListeners;
    ILogger m_logger;

    public static GameEvents<T> Instance
    {
        get
        {
            // The instance is created on first access, and later calls return the same one.
            if (m_instance == null)
            {
                m_instance = new GameEvents<T>();
            }
            return m_instance;
        }
    }

    GameEvents()
    {
        m_logger = ServiceProvider.Global.GetService<ILogger>();
        Init();
    }

    void Init()
    {
        m_eventListeners = new List<IEventListener<T>>();
    }

    public void Clear()
    {
        // Empties the listener list but keeps the instance.
        m_eventListeners?.Clear();
    }

    public void Register(IEventListener<T> pListener)
    {
        if (m_eventListeners == null)
        {
            Init();
        }
        m_logger.Event("Register New Listener to " + typeof(T).Name);
        // Duplicates are allowed: a listener added twice is called twice, and each Unregister
        // removes one entry.
        m_eventListeners.Add(pListener);
    }

    public void Unregister(IEventListener<T> pListener)
    {
        if (m_eventListeners == null)
        {
            return;
        }
        m_eventListeners.Remove(pListener);
    }

    public void Fire(T pEvent)
    {
        m_logger.Event(pEvent);
        if (m_eventListeners == null)
        {
            return;
        }
        // A copy is walked, so a listener may register or unregister during OnEvent; the change
        // applies from the next fire.
        foreach (var listener in m_eventListeners.ToArray())
        {
            listener?.OnEvent(pEvent);
        }
    }
}
