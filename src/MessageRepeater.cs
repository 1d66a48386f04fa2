/*
 * Forwards every message it receives to its own subscribers through an inner Emitter, so it can
 * sit between one source and several receivers. A new subscriber gets the latest message at once.
 */
using System;

public class MessageRepeater<T> : IReceiver<T>, IEmittable<T>
{
    private Emitter<T> m_emitter;

    public T LastValue => m_emitter.LastValue;

    public MessageRepeater(T pInitialValue)
    {
        m_emitter = new Emitter<T>(pInitialValue);
    }

    public void OnReceive(T message)
    {
        m_emitter.SetValue(message);
    }

    public IDisposable Subscribe(IReceiver<T> pReceiver)
    {
        return m_emitter.Subscribe(pReceiver);
    }
}
