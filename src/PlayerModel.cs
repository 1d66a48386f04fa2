/*
 * Holds a networked player's health, hunger and stats and publishes them as PlayerState snapshots.
 * Init must supply the PlayerStat before Start, because Start reads max health from it. Health
 * lives in the Entity, and each health change re-emits state and asks the GameController to sync.
 * Hunger is changed on this client and sent to the other clients through buffered Photon RPCs.
 */
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;

public class PlayerModel : MonoBehaviour, IPlayerModel
{
    [SerializeField] private int m_playerAniIndex;

    private Entity m_entity;

    private PhotonView m_view;

    private PlayerStat m_stat;

    public PlayerStat Stat
    {
        get { return m_stat; }
    }

    /// <summary>
    /// Stays -1 until Start reads it from the owner's custom properties.
    /// </summary>
    private int m_id;

    private Emitter<PlayerState> m_stateEmitter;

    public IEmittable<PlayerState> StateEmitter { get { return m_stateEmitter; } }

    private Receiver<HealthStateData> m_healthReceiver;

    public string Name
    {
        get
        {
            return m_view.Owner.NickName;
        }
    }

    public int ID
    {
        get
        {
            return m_id;
        }
    }

    public float CurrentHealth
    {
        get
        {
            return m_entity.Health;
        }
    }

    public float CurrentHunger { get; private set; } = 20.0f;

    public int CurrentHungerDays { get; private set; } = 0;

    private void Awake()
    {
        m_entity = GetComponent<Entity>();
        m_view = GetComponent<PhotonView>();
        m_id = -1;

        m_stateEmitter = new Emitter<PlayerState>(default);
        m_healthReceiver = new Receiver<HealthStateData>(OnHealthReceived);
    }

    private void Start()
    {
        // The stored property is unboxed straight to int.
        m_id = (int)m_view.Owner.CustomProperties[PhotonController.PlayerID];
        m_entity.Init(m_stat.GetValue(PlayerStatType.Health));
        m_entity.HealthEmitter.Subscribe(m_healthReceiver);
        // Emits an initial state once health is set up and subscribed.
        OnValueChanged();
    }

    public void Init(PlayerStat pStat)
    {
        m_stat = pStat;
    }

    private void OnHealthReceived(HealthStateData pData)
    {
        OnValueChanged();
    }

    public void TakeDamage(int pDamage)
    {
        m_entity.TakeDamage(pDamage);
    }
    
    public void AddHunger(float pValue)
    {
        CurrentHunger += pValue;

        // Local changes only re-emit state. Receiving clients also trigger a GameController sync
        // through RPCSyncHunger.
        OnMyValueChanged();
        // OthersBuffered means players who join later also receive these calls in order, so they
        // end up with the latest value.
        m_view.RPC("RPCSyncHunger", RpcTarget.OthersBuffered, CurrentHunger);
    }

    public void AddHungerDays()
    {
        CurrentHungerDays += 1;

        OnMyValueChanged();
        m_view.RPC("RPCSyncHungerDays", RpcTarget.OthersBuffered, CurrentHungerDays);
    }

    public void ResetHungerDays()
    {
        CurrentHungerDays = 0;

        OnMyValueChanged();
        m_view.RPC("RPCSyncHungerDays", RpcTarget.OthersBuffered, CurrentHungerDays);
    }

    [PunRPC]
    private void RPCSyncHunger(float pHunger)
    {
        Debug.Log($"Sync Hunger : {pHunger}");

        CurrentHunger = pHunger;

        OnValueChanged();
    }

    [PunRPC]
    private void RPCSyncHungerDays(int pHungerDays)
    {
        // Only stores the value. Nothing is emitted, and PlayerState carries no hunger days.
        CurrentHungerDays = pHungerDays;
    }

    private void OnValueChanged()
    {
        OnMyValueChanged();

        // The null-conditional skips the sync when no GameController is found.
        UnitySingletonHelper<GameController>.GetOrFind()?.SyncPlayer();
    }

    private void OnMyValueChanged()
    {
        // Health and hunger are truncated to int. The dead flag is true when health is at or below
        // 0.
        m_stateEmitter.SetValue(new PlayerState(m_playerAniIndex, Name, ID.ToString(), (int)CurrentHealth, (int)m_stat.GetValue(PlayerStatType.Health), (int)CurrentHunger, CurrentHealth <= 0));
    }
}
