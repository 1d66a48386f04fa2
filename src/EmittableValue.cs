/*
 * Holds a value and pushes it to subscribed receivers. SetValue stores the value and then notifies
 * every receiver in subscription order, even when the new value equals the old one. Subscribe
 * sends the current value straight away and returns a token whose Dispose removes that receiver.
 */
using System;
using System.Collections.Generic;


public class EmittableValue<T> : IEmittable<T>
{
    /// <summary>
    /// Created on the first Subscribe. While it is null, Emit treats the value as having no
    /// receivers.
    /// </summary>
    private List<IReceiver<T>> m_receivers;
    private T m_value;
    public T LastValue => m_value;

    public EmittableValue(T pInitialValue)
    {
        m_value = pInitialValue;
    }

    public void SetValue(T pValue)
    {
        m_value = pValue;
        Emit();
    }
    public T GetValue()
    {
        return m_value;
    }

    private void Emit()
    {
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
        // A receiver subscribed twice is added twice and gets every value twice. Each Dispose
        // removes one entry.
        m_receivers.Add(pReceiver);

        pReceiver.OnReceive(m_value);

        return new SubscribeToken(this, pReceiver);
    }

    public struct SubscribeToken : IDisposable
    {
        private EmittableValue<T> m_emitter;
        private IReceiver<T> m_receiver;

        public SubscribeToken(EmittableValue<T> pEmitter, IReceiver<T> pReceiver)
        {
            m_receiver = pReceiver;
            m_emitter = pEmitter;
        }

        public void Dispose()
        {
            m_emitter.m_receivers.Remove(m_receiver);
        }
    }
}
