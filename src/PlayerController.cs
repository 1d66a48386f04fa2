/*
 * Drives one networked player. On the owning client, Update reads keyboard and mouse each frame to
 * move, roll, shoot, reload and toggle UI, while every copy reacts to hit and death events and to
 * game-time updates. Awake wires up the sibling components, subscribes to the PhotonEntity hit and
 * death emitters, and adds a stat model chosen by difficulty; Start binds the camera and shooter
 * model for the owner only. Game time drives hunger: after a set number of hours hunger changes,
 * and once it reaches zero a random countdown starts that Update turns into lethal damage. Items
 * arrive through AddItem, weapon sprites are mirrored by buffered RPCs, and static helpers scan
 * the scene for players.
 */
using System;
using DependencyInjection;
using DG.Tweening;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private AniSet             m_aniset;
    [SerializeField] private GameObject         m_weaponHolder;
    [SerializeField] private GameObject         m_lightHolder;
    [SerializeField] private SpriteRenderer     m_gunSpriteRenderer;

    private IPlayerModel                        m_playerModel;
    private PhotonView                          m_photonView;
    private PlayerShooterController             m_shooterController;
    private PlayerItemController                m_itemController;
    private PlayerMonsterAggroTaker             m_aggroTaker;
    private Rigidbody2D                         m_rigidBody;
    private AniPlayer                           m_aniPlayer;
    /// <summary>
    /// Exposed as GameTimeStateReceiver so the object that tracks game time can push updates into
    /// OnGameTimeReceive.
    /// </summary>
    private Receiver<GameTimeState>             m_receiver;
    private Receiver<float>                     m_hitReceiver;
    private Receiver<float>                     m_deadReceiver;
    private bool                                m_isDead;
    private bool                                m_isInTeamBase          = false;
    private GameTimeState                       m_time;
    /// <summary>
    /// Set when the hour reaches TIME_END and cleared when the date changes. While it is set,
    /// Update pins the player to the NextDayObject.
    /// </summary>
    private bool                                m_isFinished;
    /// <summary>
    /// -1 means no starvation countdown is running; any other value is the number of seconds left
    /// before lethal damage.
    /// </summary>
    private float                               m_leftLivingTime        = -1;

    /// <summary>
    /// Seconds left in the current roll. While it is above zero, the roll velocity replaces input
    /// movement and walk sounds are skipped.
    /// </summary>
    private float                               m_leftRollTime;
    private float                               m_leftRollCooldown;
    private Vector2                             m_rollVelocity;

    public bool IsDead                          => m_isDead;
    public bool IsInTeamBase                    => m_isInTeamBase;
    public PhotonView PhotonView                => m_photonView;
    public PlayerState State                    => m_playerModel.StateEmitter.LastValue;
    public IReceiver<GameTimeState> GameTimeStateReceiver
                                                => m_receiver;

    /// <summary>
    /// This is a distance in world units that the player must cover between walk sounds, not a
    /// time.
    /// </summary>
    [SerializeField] private float              m_soundInterval         = 0.1f;
    private Vector2                             m_lastSoundPos;

    //Network 초기화
    private void Awake()
    {
        m_playerModel               = GetComponent<IPlayerModel>();
        m_rigidBody                 = GetComponent<Rigidbody2D>();
        m_photonView                = GetComponent<PhotonView>();
        m_shooterController         = GetComponent<PlayerShooterController>();
        m_itemController            = GetComponent<PlayerItemController>();
        m_aniPlayer                 = GetComponent<AniPlayer>();
        m_aggroTaker                = GetComponent<PlayerMonsterAggroTaker>();

        m_aniPlayer.SetAni(m_aniset);

        m_receiver                  = new Receiver<GameTimeState>(OnGameTimeReceive);
        m_deadReceiver              = new Receiver<float>(OnDeathReceive);
        m_hitReceiver               = new Receiver<float>(OnHitReceive);

        // Every copy subscribes, not just the owner, so hit and death visuals run on all clients.
        GetComponent<PhotonEntity>().HitEmitter.Subscribe(m_hitReceiver);
        GetComponent<PhotonEntity>().DeathEmitter.Subscribe(m_deadReceiver);

        // The model is initialised before its Stat is handed to the shooter and extended with the
        // difficulty-based stat model.
        m_playerModel.Init(new PlayerStat());
        m_shooterController.BindStat(m_playerModel.Stat);
        var playerStatModelFactory  = ServiceProvider.Global.GetService<IPlayerStatModelFactory>();
        var gameStateController     = UnitySingletonHelper<GameStateController>.GetOrFind();
        SetPlayerStatModel(playerStatModelFactory.LoadStatModelByDifficulty(gameStateController.Difficulty));
    }

    private void Start()
    {
        // Camera follow, the shooter model and the control guide are set up only for the local
        // player.
        if (!m_photonView.IsMine)
            return;

        m_shooterController.BindModel(new DefaultShooterModel());

        var gameCamera                      = ServiceProvider.Global.GetService<IGameCamera>();
        gameCamera.SetFollow(transform);

        var controlGuide                    = FindObjectOfType<ControlGuide>();
        controlGuide.Show                   ();
    }

    /// <summary>
    /// -1 means no usable time update has been seen yet.
    /// </summary>
    private int m_lastHungerHour = -1;
    private int m_lastDate = -1;

    private void OnGameTimeReceive(GameTimeState pState)
    {
        // Updates with Dates equal to 0 are ignored entirely, so none of the state below changes.
        if(pState.Dates == 0)
        {
            return;
        }


        // A new date releases the player from the end-of-day lock.
        if(m_isFinished && m_time.Dates != pState.Dates)
        {
            m_isFinished = false;
        }

        // The flag is set only when the hour changes to TIME_END, not on repeated updates within
        // that hour.
        if(m_time.Hours != pState.Hours && pState.Hours == GameValueProvider.GetSingle(GameValue.TIME_END))
        {
            m_isFinished = true;
        }

        m_time = pState;


        //초기화
        if (m_lastHungerHour == -1)
        {
            // The first update only records a baseline hour and applies no hunger. m_lastDate is
            // still -1, so the next update also takes the date-change branch and resets the
            // baseline.
            m_lastHungerHour = pState.Hours;
            return;
        }

        //날짜가 지나고 시간이 리셋됨.
        if(m_lastDate != pState.Dates)
        {
            // Hours restart on a new day, so the baseline moves to the current hour. If
            // HUNGER_HOURS were 4 and the last drop was at hour 20, a new day at hour 6 puts the
            // next drop at hour 10.
            m_lastDate = pState.Dates;
            m_lastHungerHour = pState.Hours;
        }

        // Example: with a baseline of 8 and HUNGER_HOURS of 3, updates at hours 9 and 10 do
        // nothing, and at hour 11 hunger changes and the baseline becomes 11.
        if(pState.Hours >= m_lastHungerHour + GameValueProvider.GetSingle(GameValue.HUNGER_HOURS))
        {
            m_playerModel.AddHunger(GameValueProvider.GetSingle(GameValue.HUNGER_DECREASE_AMOUNT));

            // The countdown starts only once. While it runs, further hunger drops do not restart
            // it.
            if(m_playerModel.CurrentHunger <= 0 && m_leftLivingTime == -1)
            {
                // A random number of seconds between 3 and HUNGER_DEATH_TIME, which Update counts
                // down by Time.deltaTime.
                m_leftLivingTime = UnityEngine.Random.Range(3, GameValueProvider.GetSingle(GameValue.HUNGER_DEATH_TIME));
            }

            m_lastHungerHour    = pState.Hours;
        }
    }


    private void OnDeathReceive(float pValue)
    {
        // -1 is a non-death signal and is ignored.
        if (pValue == -1)
            return;

        m_isDead                        = true;
        var spriteRenderer              = GetComponent<SpriteRenderer>();
        var color = spriteRenderer.color;
        color.a                         = 0.5f;
        spriteRenderer.color            = color;
        gameObject.layer                = LayerMask.NameToLayer("Dead");

        if (m_photonView.IsMine)
        {
            // The corpse is spawned on all clients through the server, the owner included, and the
            // call is buffered so clients that join later also spawn it.
            m_photonView.RPC(nameof(RPCSpawnDeadBody), RpcTarget.AllBufferedViaServer, transform.position);

            // Scaling the weapon holder to zero hides the gun. The H toggle and the shoot branch
            // in Update check or restore this scale.
            m_weaponHolder.transform.localScale = Vector3.zero;
            var deathPresenter              = ServiceProvider.Global.GetService<IDeathPresenter>();
            deathPresenter.Show             ();
            m_shooterController.EndShoot    ();
        }
    }

    [PunRPC]
    private void RPCSpawnDeadBody(Vector3 pPosition)
    {
        // Marks the player dead on every copy, including clients that replay the buffered call
        // after joining.
        m_isDead = true;
        var deadBody                = PrefabUtility.Instantiate(PrefabPath.PlayerDead);
        deadBody.transform.position = pPosition;
        var aniPlayer               = deadBody.GetComponent<AniPlayer>();
        aniPlayer.SetAni            (m_aniset);
        aniPlayer.LockState         (AnimationState.DEATH);
    }

    private void OnHitReceive(float pHit)
    {
        // Values of zero or below are skipped, so the hit animation and sound play only for real
        // damage.
        if (pHit <= 0)
            return;

        m_aniPlayer.PlayOnceLocked(AnimationState.HIT);

        SoundSystem.Player_Hit
                .PlayGlobal(transform.position, UnityEngine.Random.Range(0.9f, 1.1f));
    }


    //Stat을 독립적으로 생성해서 쓰지 못함. 굉장히 불편한 상황
    public void SetPlayerStatModel(PlayerStatModel pModel)
    {
        m_playerModel.Stat.AddStatModel(pModel);
    }


    #region CHARACTER CONTROLLER
    private void Update()
    {
        // Only the owning client reads input and moves this player.
        if (!m_photonView.IsMine)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            FindObjectOfType<Popup>().ShowPopup(DeathPopupModel.Create());
        }

        // A walk sound plays each time the player has moved more than m_soundInterval from the
        // last sound position, at most once per frame and never while rolling.
        if(Vector2.Distance(transform.position, m_lastSoundPos) > m_soundInterval &&
           m_leftRollTime <= 0)
        {
            m_lastSoundPos      = transform.position;
            SoundSystem.Player_Walk.PlayGlobal(transform.position);
        }

        if (m_leftLivingTime != -1)
        {
            m_leftLivingTime    -= Time.deltaTime;
            if (m_leftLivingTime <= 0)
            {
                m_leftLivingTime = -1;
                // Damage is large enough to act as lethal when the starvation countdown ends.
                GetComponent<Entity>().TakeDamage(999999);
            }
        }

        // While the day is finished, the player is pinned to the NextDayObject each frame, and the
        // return skips movement, shooting and the other keys.
        if (m_isFinished)
        {
            transform.position = FindObjectOfType<NextDayObject>().transform.position;
            m_rigidBody.velocity        = Vector2.zero;
            return;
        }

        m_weaponHolder.transform.LookAt2D(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        m_lightHolder.transform.LookAt2D(Camera.main.ScreenToWorldPoint(Input.mousePosition));

        // Opposite keys cancel each other, e.g. A and D together give x = 0.
        var targetVelocity              = Vector2.zero;
        if (Input.GetKey(KeyCode.A))
        {
            targetVelocity.x--;
        }
        if (Input.GetKey(KeyCode.D))
        {
            targetVelocity.x++;
        }
        if (Input.GetKey(KeyCode.W))
        {
            targetVelocity.y++;
        }
        if (Input.GetKey(KeyCode.S))
        {
            targetVelocity.y--;
        }

        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.Space) )
        {
            if(m_leftRollCooldown <= 0 &&
                m_leftRollTime <= 0)
            {
                m_aniPlayer.PlayOnceLocked(AnimationState.ROLL);
                SoundSystem.Player_Roll.PlayLocal();
                m_leftRollTime = GameValueProvider.GetSingle(GameValue.ROLL_TIME);
                m_leftRollCooldown = GameValueProvider.GetSingle(GameValue.ROLL_COOLDOWN);

                // A roll with no movement input goes in the direction the player is facing.
                if(targetVelocity.sqrMagnitude == 0)
                {
                    targetVelocity   = new Vector2(
                        m_aniPlayer.HeadingEmitter.LastValue == EntityHeading.Right ? 1 : -1,
                        0);
                }

                // Normalising first means a diagonal roll has the same speed as a straight one.
                m_rollVelocity      = targetVelocity.normalized * GameValueProvider.GetSingle(GameValue.ROLL_SPEED);
            }
        }
        if(m_leftRollTime > 0)
        {
            m_leftRollTime      -= Time.deltaTime;
        }       
        if(m_leftRollCooldown > 0)
        {
            m_leftRollCooldown -= Time.deltaTime;
        }


        //animation start

        targetVelocity.Normalize();
        // After Normalize, a diagonal input such as (1, 1) becomes about (0.707, 0.707), so
        // walking diagonally is not faster.
        if (targetVelocity.sqrMagnitude == 0)   
        {
            m_aniPlayer.ChangeState(AnimationState.IDLE);
        }
        else
        {
            m_aniPlayer.ChangeState(AnimationState.WALK);
            // Dead players can still move but no longer draw monster aggro.
            if (!m_isDead)
            {
                m_aggroTaker.TakeAggroWalk();
            }
        }

        // With no horizontal input the heading stays as it was.
        if (targetVelocity.x > 0)
            m_aniPlayer.SetHeading(EntityHeading.Right);
        else if (targetVelocity.x < 0)
            m_aniPlayer.SetHeading(EntityHeading.Left);

        //animation end


        if (m_leftRollTime > 0)
        {
            // For ROLL_TIME seconds the fixed roll velocity replaces input movement.
            m_rigidBody.velocity            = m_rollVelocity;
        }
        else
        {
            m_rigidBody.velocity            = targetVelocity * m_playerModel.Stat.GetValue(PlayerStatType.Speed);
        }


        if (!m_isDead)
        {
            //shoot
            if (Input.GetKeyDown(KeyCode.Mouse0) &&
                !EventSystemUtility.IsPointerOverUIElement())
            {
                // Starting to shoot shows the weapon again if H had hidden it.
                m_weaponHolder.transform.localScale = Vector3.one;
                m_shooterController.BeginShoot();
            }

            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                m_shooterController.EndShoot();
            }
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            var mapPresenter = ServiceProvider.Global.GetService<IMapPresenter>();
            mapPresenter.Toggle();
        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            var controlGuide = FindObjectOfType<ControlGuide>();
            controlGuide.Toggle();
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            m_aniPlayer.LockState(AnimationState.DANCE);
        }

        if(Input.GetKeyUp(KeyCode.T))
        {
            // The lock is released only if DANCE is still the state, so another locked state is
            // not cancelled.
            if(m_aniPlayer.StateEmitter.LastValue == AnimationState.DANCE)
                m_aniPlayer.UnlockState();
        }

        if (Input.GetKeyDown(KeyCode.H) && !m_isDead)
        {
            if (m_weaponHolder.transform.localScale == Vector3.zero)
            {
                m_weaponHolder.transform.localScale = Vector3.one;
            }
            else
            {
                m_weaponHolder.transform.localScale = Vector3.zero;
            }
        }

        if (Input.GetKey(KeyCode.R) && !m_isDead)
        {
            // GetKey rather than GetKeyDown, so Reload is called every frame while R is held.
            m_shooterController.Reload();
        }
    }

    //do not use(should use RPC by using packet of item for defense cheat)
    public void EquipWeapon(int pID)
    {
        // A weapon of 0 means no gun is held; otherwise the master client is asked to drop the old
        // gun as an item at the player's position.
        if (m_shooterController.Weapon != 0)
        {
            m_photonView.RPC(nameof(RPCSpawnWeaponItem), RpcTarget.MasterClient, (Vector2)transform.position, m_shooterController.Weapon);
        }

        var modelFactory                    = ServiceProvider.Global.GetService<IWeaponModelFactory>();
        var weaponModel                     = modelFactory.LoadModel(pID);
        m_shooterController.SetWeapon       (weaponModel);
        m_gunSpriteRenderer.sprite          = GameSpriteLoader.LoadWeaponSprite(pID);
        // The call is buffered so that clients joining later also show this gun sprite.
        m_photonView.RPC                    (nameof(RPCSyncWeapon), RpcTarget.OthersBuffered, pID);
    }

    [PunRPC]
    private void RPCSpawnWeaponItem(Vector2 pPosition, int pID)
    {
        // This runs only on the master client, so each dropped weapon is spawned once.
        ItemUtility.SpawnItem(pPosition, pID);
    }

    public bool AddItem(ItemData pData)
    {
        // The item controller can refuse the item, e.g. at its stack limit. The interactor
        // consumes the world object only when this method returns true.
        if(!m_itemController.AddItem(pData))
        {
            return false;
        }

        if (pData.IsGun)
        {
            EquipWeapon             (pData.ID);
            return true;
        }

        var statFactory         = ServiceProvider.Global.GetService<IItemFactory>();
        var statDecorator       = statFactory.GetItemDecorator(pData.ID).Decorator;

        // The item with ID 1 heals by applying its decorator value as negative damage, and it is
        // not kept as a stat.
        if(pData.ID == 1)//healpack
        {
            GetComponent<Entity>().TakeDamage(-statDecorator.Value);
            return true;
        }

        m_playerModel.Stat.AddDecorator(statDecorator);
        // Max health is recomputed after each stat item, since the decorator may change
        // PlayerStatType.Health.
        GetComponent<Entity>().SetMaxHealth(m_playerModel.Stat.GetValue(PlayerStatType.Health));
        return true;
    }

    [PunRPC]
    private void RPCSyncWeapon(int pWeapon)
    {
        m_gunSpriteRenderer.sprite      = GameSpriteLoader.LoadWeaponSprite(pWeapon);
    }

    #endregion

    /// <summary>
    /// Returns the first controller this client owns, or null if there is none.
    /// </summary>
    public static PlayerController GetMyController()
    {
        foreach (var controller in Object.FindObjectsOfType<PlayerController>())
        {
            if (controller.PhotonView.IsMine)
            {
                return controller;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds a player by the actor number that owns its view.
    /// </summary>
    public static PlayerController FindController(int pIndex)
    {
        foreach (var controller in Object.FindObjectsOfType<PlayerController>())
        {
            if (controller.PhotonView.OwnerActorNr == pIndex)
            {
                return controller;
            }
        }

        Debug.LogError($"{pIndex} is not found");
        return null;
    }

    /// <summary>
    /// The flag is maintained on every copy, since the trigger callbacks do not check ownership.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("TeamBase"))
        {
            m_isInTeamBase = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("TeamBase"))
        {
            m_isInTeamBase = false;
        }
    }

    /// <summary>
    /// Counts are based on this client's own copies of the flags.
    /// </summary>
    public static int GetAliveAndInTeamBasePlayerCount()
    {
        int playersCount = 0;

        foreach (var player in FindObjectsOfType<PlayerController>())
        {
            if (!player.m_isDead && player.m_isInTeamBase)
            {
                playersCount++;
            }
        }

        return playersCount;
    }
    public static int GetAlivePlayerCount()
    {
        int playersCount = 0;

        foreach (var player in FindObjectsOfType<PlayerController>())
        {
            if (!player.m_isDead)
            {
                playersCount++;
            }
        }

        return playersCount;
    }
}
