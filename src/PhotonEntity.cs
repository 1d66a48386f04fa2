/*
 * Connects an Entity's health to Photon. Awake puts in hit and death strategies, and the hit
 * strategy sends damage to all clients as a buffered RPC. Each client applies that damage in
 * RPCSyncDamage, emits the hit, and emits death when health first drops to zero. The owning client
 * then destroys the object across the network. SyncHealth sends the current health as an absolute
 * value without buffering.
 */
using Photon.Pun;
using UnityEngine;

public class PhotonEntity : MonoBehaviour
{
    public class PhotonEntityHit : IOnHit
    {
        private Entity m_entity;
        private PhotonEntity m_photonEntity;

        public PhotonEntityHit(Entity pEntity, PhotonEntity pPhotonEntity)
        {
            m_entity = pEntity;
            m_photonEntity = pPhotonEntity;
        }

        public virtual void OnHit(float pHit)
        {
            // Kills only when this hit takes health from above zero to zero or below; for example,
            // health 10 and a hit of 10 kills.
            if (m_entity.Health > 0 && m_entity.Health - pHit <= 0)
            {
                m_entity.Kill();
            }

            // Buffered via the server, so clients that join later replay every hit and end up at
            // the same health.
            m_photonEntity.m_view.RPC("RPCSyncDamage", RpcTarget.AllBufferedViaServer, pHit);
        }
    }

    public class PhotonEntityDeath : IOnDeath
    {
        private Entity m_entity;
        private PhotonEntity m_photonEntity;

        public PhotonEntityDeath(Entity pEntity, PhotonEntity pPhotonEntity)
        {
            m_entity = pEntity;
            m_photonEntity = pPhotonEntity;
        }

        public void OnDeath()
        {
        }
    }

    [SerializeField] private bool m_destroyWhenDead = true;

    private PhotonView m_view;
    private Entity m_entity;

    private Emitter<float> m_hitEmitter = new Emitter<float>(0f);
    public IEmittable<float> HitEmitter => m_hitEmitter;

    /// <summary>
    /// Starts at -1 and emits 0 on death; Monster ignores -1.
    /// </summary>
    private Emitter<float> m_deathEmitter = new Emitter<float>(-1);
    public IEmittable<float> DeathEmitter => m_deathEmitter;

    void Awake()
    {
        m_view = GetComponent<PhotonView>();
        m_entity = GetComponent<Entity>();

        m_entity.SetHitStrategy(new PhotonEntityHit(m_entity, this));
        m_entity.SetDeathStrategy(new PhotonEntityDeath(m_entity, this));
    }

    public void SyncHealth()
    {
        m_view.RPC("RPCSyncHealth", RpcTarget.All, m_entity.Health);
    }

    [PunRPC]
    private void RPCSyncHealth(float pHealth)
    {
        m_entity.SetHealth(pHealth);
    }

    [PunRPC]
    private void RPCSyncDamage(float pDamage)
    {
        float modifiedHealth = m_entity.Health;

        // Whether the entity was alive is taken before subtracting, so death fires only on the hit
        // that crosses zero.
        bool isAlive = modifiedHealth > 0;
        modifiedHealth -= pDamage;

        // Negative damage heals but is capped at MaxHealth; for example, max 100, health 95 and
        // damage -10 give 100.
        if (modifiedHealth >= m_entity.MaxHealth)
        {
            modifiedHealth = m_entity.MaxHealth;
        }

        m_entity.SetHealth(modifiedHealth);

        m_hitEmitter.SetValue(pDamage);

        if (isAlive && modifiedHealth <= 0)
        {
            // Called directly, not by RPC, because every client reaches this point on its own.
            RPCSyncDeath();
        }
    }

    [PunRPC]
    private void RPCSyncDeath()
    {
        m_deathEmitter.SetValue(0);

        // Only the owner destroys it, and PhotonNetwork.Destroy then removes it on every client.
        if (m_view.IsMine && m_destroyWhenDead)
        {
            PhotonNetwork.Destroy(m_view.gameObject);
        }
    }
}
