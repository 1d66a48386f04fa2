/*
 * Publishes a value to receivers. SetValue stores it, then calls OnReceive on each receiver in the
 * order they subscribed. Subscribe replays the current value to the new receiver at once and
 * returns a token, and disposing the token takes the receiver off the list.
 */
using System;
using System.Collections.Generic;

public class Emitter<T> : IEmittable<T>
{
    private List<IReceiver<T>> m_receivers;
    private T m_value;
    public T LastValue => m_value;

    public Emitter(T pInitialValue)
    {
        m_value = pInitialValue;
    }

    public void SetValue(T pValue)
    {
        m_value = pValue;
        Emit();
    }

    private void Emit()
    {
        // A null list means no receiver has ever subscribed.
        if (m_receivers == null)
            return;

        foreach (var receiver in m_receivers)
        {
            receiver.OnReceive(m_value);
        }
    }

    public IDisposable Subscribe(IReceiver<T> pReceiver)
    {
        m_receivers ??= new List<IReceiver<T>>();
        m_receivers.Add(pReceiver);

        pReceiver.OnReceive(m_value);

        return new SubscribeToken(this, pReceiver);
    }

    public struct SubscribeToken : IDisposable
    {
        private Emitter<T> m_emitter;
        private IReceiver<T> m_receiver;

        public SubscribeToken(Emitter<T> pEmitter, IReceiver<T> pReceiver)
        {
            m_receiver = pReceiver;
            m_emitter = pEmitter;
        }

        public void Dispose()
        {
            // Disposing twice does nothing the second time, because List.Remove returns false once
            // the receiver is gone.
            m_emitter.m_receivers.Remove(m_receiver);
        }
    }
}
