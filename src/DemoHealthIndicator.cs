/*
 * Shows the parent Entity's health as "current / max" text, subscribing to its health emitter on
 * Awake and rewriting the label on each message.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoHealthIndicator : MonoBehaviour, IReceiver<HealthStateData>
{
    [SerializeField] Text m_text;

    Entity m_entity;

    private void Awake()
    {
        m_entity = GetComponentInParent<Entity>();
        m_entity.HealthEmitter.Subscribe(this);
    }

    public void OnReceive(HealthStateData message)
    {
        m_text.text = $"{message.CurrentHealth} / {message.MaxHealth}";
    }
}
