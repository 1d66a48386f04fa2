/*
 * Keeps an object's health and alive flag, and hands hit and death handling to swappable strategy
 * objects. Init sets the starting health, and the Set*Strategy calls return the entity so they can
 * be chained. TakeDamage passes the damage to the hit strategy, which may call Kill, and then
 * sends a health snapshot to the emitter. BasicHit and BasicDeath are the default strategies;
 * because they are nested, they change the private health and alive fields directly.
 */
using UnityEngine;

/// <summary>
/// Snapshot of current and maximum health, sent through HealthEmitter.
/// </summary>
public struct HealthStateData
{
    public float MaxHealth { get; }
    public float CurrentHealth { get; }

    public HealthStateData(float pCurrentHealth, float pMaxHealth)
    {
        MaxHealth = pMaxHealth;
        CurrentHealth = pCurrentHealth;
    }
}

public sealed class Entity : MonoBehaviour
{
    IOnDeath m_onDeath;
    IOnHit m_onHit;

    float m_initHealth;
    float m_health;
    bool m_isAlive;

    EntityHeading m_heading;

    AniPlayer m_aniPlayer;

    Emitter<HealthStateData> m_healthEmitter;

    public EntityHeading Heading => m_heading;

    public float Health => m_health;
    public float MaxHealth => m_initHealth;
    public bool IsAlive => m_isAlive;
    public AniPlayer AniPlayer => m_aniPlayer;
    public IEmittable<HealthStateData> HealthEmitter => m_healthEmitter;

    void Awake()
    {
        m_aniPlayer = GetComponent<AniPlayer>();
        // Creating the emitter in Awake means it exists before any Init or damage call; its first
        // value is 0 of 0.
        m_healthEmitter = new Emitter<HealthStateData>(new HealthStateData(0.0f, 0.0f));
    }

    public Entity Init(float pInitHealth)
    {
        m_initHealth = pInitHealth;
        m_health = pInitHealth;
        m_isAlive = true;
        m_healthEmitter.SetValue(new HealthStateData(m_health, m_initHealth));
        return this;
    }

    public void SetMaxHealth(float pHealth)
    {
        m_initHealth = pHealth;
        m_healthEmitter.SetValue(new HealthStateData(m_health, m_initHealth));
    }

    public Entity SetHitStrategy(IOnHit pHit)
    {
        m_onHit = pHit;
        return this;
    }

    public Entity SetDeathStrategy(IOnDeath pDeath)
    {
        m_onDeath = pDeath;
        return this;
    }

    public void TakeDamage(float pDamage)
    {
        m_onHit?.OnHit(pDamage);
        // The health is sent after the strategy ran, even when health is unchanged or no strategy
        // is set.
        m_healthEmitter.SetValue(new HealthStateData(m_health, m_initHealth));
    }

    public void SetHealth(float pHealth)
    {
        // Does not check for death or change the alive flag.
        m_health = pHealth;
        m_healthEmitter.SetValue(new HealthStateData(m_health, m_initHealth));
    }

    public void Kill()
    {
        // Without a death strategy, killing does nothing.
        m_onDeath?.OnDeath();
    }

    public void SetHeading(EntityHeading pHeading)
    {
        m_heading = pHeading;
        m_aniPlayer.SetHeading(pHeading);
    }

    public class BasicHit : IOnHit
    {
        Entity m_entity;
        public BasicHit(Entity pEntity)
        {
            m_entity = pEntity;
        }

        public virtual void OnHit(float pHit)
        {
            // For example, 10 health hit for 12 drops to -2, which is at or below zero, so Kill
            // runs.
            m_entity.m_health -= pHit;
            if (m_entity.m_health <= 0.0f)
            {
                m_entity.Kill();
            }   
        }
    }

    public class BasicDeath : IOnDeath
    {
        Entity m_entity;

        public BasicDeath(Entity pEntity)
        {
            m_entity = pEntity;
        }

        public virtual void OnDeath()
        {
            m_entity.m_isAlive = false;
        }
    }
}
