/*
 * A networked enemy that chases one player, damages that player on contact, and reacts to hit,
 * death and visibility events. Awake caches components, loads stats for m_id and sets the Entity's
 * health from them. Start subscribes to the hit and death emitters of PhotonEntity and the show
 * emitter of LightVisible, and OnDestroy disposes those subscriptions. OnReceive claims an owner
 * through a buffered RPC, and RPCSetOwner turns that owner into the chase target on every client.
 * Only the master client steers in Update, plays sounds and, on death, spawns the corpse, a
 * possible item drop and the mission count for the spawner id given to Bind.
 */
using System;
using UnityEngine;
using Photon.Pun;
using DependencyInjection;

public class Monster : MonoBehaviour, IReceiver<PhotonView>
{
    [SerializeField] private int m_id;
    [SerializeField] private AniSet m_aniSet;

    /// <summary>
    /// Marks "no owner"; Photon actor numbers are positive, so this value never matches a real
    /// player.
    /// </summary>
    private static readonly int OWNER_UNSET = -9999999;

    private PhotonView m_view;
    private PhotonEntity m_photonEntity;

    /// <summary>
    /// Stays -1 for a monster that no spawner bound; any other value shows the quest icon and is
    /// credited to the mission on death.
    /// </summary>
    private int m_spawnedBy;
    public int SpawnedBy => m_spawnedBy;

    private Receiver<float> m_deathReceiver;
    private Receiver<float> m_hitReceiver;
    private Receiver<bool> m_showReceiver;

    private IDisposable m_deathSubscription;
    private IDisposable m_hitSubscription;
    private IDisposable m_showSubscription;

    private Rigidbody2D m_rigidbody;
    private MonsterStat m_monsterStat;

    /// <summary>
    /// Seconds left before the monster may hit again; OnCollisionEnter2D sets it and Update counts
    /// it down.
    /// </summary>
    private float m_leftAttackDelay;

    private AniPlayer m_aniPlayer;

    private int m_owner;
    /// <summary>
    /// Set only through RPCSetOwner on every client; Update clears it once the target's health
    /// reaches zero.
    /// </summary>
    private Entity m_target;


    /// <summary>
    /// The icon is shown by scale, set when the monster is bound, and by colour, set by lighting;
    /// it is visible only when both allow it.
    /// </summary>
    SpriteRenderer m_questMark;

    void Awake()
    {
        m_view = GetComponent<PhotonView>();
        m_photonEntity = GetComponent<PhotonEntity>();
        m_rigidbody = GetComponent<Rigidbody2D>();

        m_aniPlayer = GetComponent<AniPlayer>();
        m_aniPlayer.SetAni(m_aniSet);

        m_deathReceiver = new Receiver<float>(OnDeathReceived);
        m_hitReceiver = new Receiver<float>(OnHitReceived);
        m_showReceiver = new Receiver<bool>(OnShowReceived);


        m_spawnedBy = -1;

        m_owner = OWNER_UNSET;

        // Stats must load before Entity.Init, because the starting HP comes from them.
        m_monsterStat = ServiceProvider.Global.GetService<IMonsterFactory>().LoadMonsterStat(m_id);

        GetComponent<Entity>().Init(m_monsterStat.HP);

        // Needs a child named QuestIcon; zero scale keeps it hidden until RPCBindMonsterSpawnedBy
        // marks the monster as spawned.
        m_questMark = transform.Find("QuestIcon").GetComponent<SpriteRenderer>();
        m_questMark.transform.localScale = Vector3.zero;
    }

    void Start()
    {
        m_deathSubscription = m_photonEntity.DeathEmitter.Subscribe(m_deathReceiver);
        m_hitSubscription = m_photonEntity.HitEmitter.Subscribe(m_hitReceiver);
        m_showSubscription = GetComponent<LightVisible>().ShowEmitter.Subscribe(m_showReceiver);
    }

    private void OnShowReceived(bool pValue)
    {
        if (pValue)
        {
            m_questMark.color = Color.white;
        }
        else
        {
            m_questMark.color = Color.clear;
        }
    }
    private void OnHitReceived(float pDamage)
    {
        // The hit emitter starts at 0, and negative damage heals in RPCSyncDamage, so neither case
        // plays a hit sound.
        if (pDamage <= 0)
            return;

        if (!PhotonNetwork.IsMasterClient)
            return;

        SoundSystem.Zombie_Hit.PlayGlobal(transform.position);
    }

    private void OnDeathReceived(float pValue)
    {
        // -1 is the death emitter's initial value; RPCSyncDeath emits 0 for a real death.
        if (pValue == -1)
            return;

        // Only the master client spawns room objects, so each death makes one corpse and at most
        // one drop.
        if (!PhotonNetwork.IsMasterClient)
            return;

        SoundSystem.Zombie_Dead.PlayGlobal(transform.position);

        PhotonNetwork.InstantiateRoomObject($"Prefabs/Monster/Dead/{m_monsterStat.Type}", transform.position, Quaternion.identity);

        ItemSpawnData data = ServiceProvider.Global.GetService<IItemSpawnSystem>().LoadItemSpawnData(1);

        // The drop table is read with the fixed id 1, and an Amount of 0 means nothing is dropped.
        if (data.Amount != 0)
            ItemUtility.SpawnItem(transform.position, data.ID);

        if (m_spawnedBy == -1)
            return;

        UnitySingletonHelper<GameStateController>.GetOrFind().AddMissionModelCounter(m_spawnedBy, 1);
    }

    public void Bind(int pSpawnedBy)
    {
        // Buffered via the server, so players who join later also learn the spawner id and show
        // the icon.
        m_view.RPC("RPCBindMonsterSpawnedBy", RpcTarget.AllBufferedViaServer, pSpawnedBy);
    }

    [PunRPC]
    private void RPCBindMonsterSpawnedBy(int pSpawnedBy)
    {
        m_spawnedBy = pSpawnedBy;

        if (m_spawnedBy == -1)
        {
            m_questMark.transform.localScale = Vector3.zero;
        }
        else
        {
            m_questMark.transform.localScale = Vector3.one;
        }
    }

    private void OnDestroy()
    {
        m_deathSubscription.Dispose();
        m_hitSubscription.Dispose();
        m_showSubscription.Dispose();
    }
    public void OnReceive(PhotonView message)
    {
        if (m_owner != OWNER_UNSET)
        {
            return;
        }

        // A message from the current target's own view does not start a new claim.
        if (m_target?.gameObject == message.gameObject)
        {
            return;
        }

        // The claim is sent by buffered RPC so every client, including later joiners, resolves the
        // same target.
        m_view.RPC("RPCSetOwner", RpcTarget.AllBufferedViaServer, message.OwnerActorNr);
    }

    [PunRPC]
    private void RPCSetOwner(int pOwner)
    {
        Debug.Log(pOwner);

        m_owner = pOwner;

        // OWNER_UNSET releases the monster, so a later OnReceive can claim it again.
        if (pOwner == OWNER_UNSET)
        {
            m_target = null;

            return;
        }

        var controller = PlayerController.FindController(pOwner);
        m_target = controller.GetComponent<Entity>();
    }

    void Update()
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        if (m_target == null)
        {
            // If the owner is still set, the release is broadcast so other clients also drop their
            // target.
            if (m_owner != OWNER_UNSET)
            {
                m_view.RPC("RPCSetOwner", RpcTarget.AllBufferedViaServer, OWNER_UNSET);
            }

            m_rigidbody.velocity = Vector3.zero;
            m_aniPlayer.ChangeState(AnimationState.IDLE);

            return;
        }

        if (m_target.Health <= 0)
        {
            m_target = null;
            m_view.RPC("RPCSetOwner", RpcTarget.AllBufferedViaServer, OWNER_UNSET);

            return;
        }

        // When the countdown crosses zero, the collision that was ignored during the cooldown is
        // turned back on.
        if (m_leftAttackDelay > 0)
        {
            m_leftAttackDelay -= Time.deltaTime;

            if (m_leftAttackDelay <= 0)
            {
                Physics2D.IgnoreCollision(m_target.GetComponent<Collider2D>(), GetComponent<Collider2D>(), false);
            }
        }

        // Aims at a fresh random point within 3 units of the target every frame; for example,
        // target (5,0), monster (0,0) and offset (0,3) give the direction (0.86,0.51) times Speed.
        Vector3 randomPosition = m_target.transform.position + (Vector3)UnityEngine.Random.insideUnitCircle * 3f;
        m_rigidbody.velocity = (randomPosition - transform.position).normalized * m_monsterStat.Speed;

        // Zero horizontal velocity counts as facing left.
        if (m_rigidbody.velocity.x > 0)
        {
            m_aniPlayer.SetHeading(EntityHeading.Right);
        }
        else
        {
            m_aniPlayer.SetHeading(EntityHeading.Left);
        }

        m_aniPlayer.ChangeState(AnimationState.WALK);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (m_target != null)
        {
            if (collision.gameObject != m_target.gameObject)
            {
                return;
            }
        }
        else
        {
            return;
        }

        if (m_leftAttackDelay > 0)
        {
            // During the cooldown the two colliders pass through each other, until Update turns
            // collision back on.
            Physics2D.IgnoreCollision(m_target.GetComponent<Collider2D>(), GetComponent<Collider2D>(), true);
            return;
        }

        m_target.TakeDamage(m_monsterStat.Attack);
        // Cooldown is in milliseconds, so 1500 becomes 1.5 seconds.
        m_leftAttackDelay = m_monsterStat.Cooldown / 1000;
    }
}
