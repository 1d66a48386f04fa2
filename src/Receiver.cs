/*
 * Adapts an Action<T> to IReceiver<T>. OnReceive calls the stored action with each message.
 */
using System;

public class Receiver<T> : IReceiver<T>
{
    private Action<T> m_action;

    public Receiver(Action<T> pAction)
    {
        m_action = pAction;
    }

    public void OnReceive(T message)
    {
        m_action.Invoke(message);
    }
}
