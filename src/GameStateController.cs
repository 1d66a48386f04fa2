/*
 * Keeps the shared state of a networked session: clock, date, money, difficulty and accepted
 * missions. The PhotonView owner advances the clock in Update and, when the hour changes, triggers
 * the warnings and the end of the day. NextDay then clears the map and missions, settles the fees,
 * and starts the next date with new mission objects and monster spawns. Changes travel as RPCs,
 * mostly buffered via the server, so every client, late joiners included, applies the same
 * updates. Each client then republishes them through the time, money and mission emitters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon.Pun;
using DependencyInjection;
using DG.Tweening;

/// <summary>
/// Snapshot of a date and elapsed in-game seconds. 31500 seconds gives Hours 8 and Minutes 45,
/// which print for date 5 as "09/05-08:45".
/// </summary>
public struct GameTimeState
{
    float m_elapsedSeconds;
    int m_dates;

    public int Dates => m_dates;
    public int Hours => ((int)m_elapsedSeconds) / 3600;
    public int Minutes => ((int)m_elapsedSeconds) % 3600 / 60;

    public GameTimeState(int pDates, float pElapsedSeconds)
    {
        m_dates = pDates;
        m_elapsedSeconds = pElapsedSeconds;
    }

    public override string ToString()
    {
        // Date 0 means no day has started yet, because StartDay counts up from 0, so no clock is
        // shown.
        if(m_dates == 0) { return "-"; }
        return $"09/{m_dates.ToString("D2")}-{Hours.ToString("D2")}:{Minutes.ToString("D2")}";
    }
}

public class GameStateController : MonoBehaviour
{
    PhotonView m_view;

    GameState m_state;
    float m_elapsedSeconds;
    int m_difficulty;
    int m_money;
    int m_date;
    int m_dayInitialMoney;

    List<MissionModel> m_missionModels;
    List<MissionObject> m_missionObjects;
    /// <summary>
    /// One subscription per accepted mission ID; RPCRemoveModel disposes the subscription when the
    /// mission is removed.
    /// </summary>
    Dictionary<int, System.IDisposable> m_missionSubscriptions;
    Receiver<MissionStateData> m_missionStateReceiver;
    Emitter<GameTimeState> m_gameTimeEmitter;
    Emitter<int> m_moneyEmitter;
    Emitter<IEnumerable<MissionModel>> m_missionModelsEmitter;

    List<Transaction> m_todayTransactions;
    List<Transaction> m_positiveTransactions;
    List<Transaction> m_negativeTransactions;

    /// <summary>
    /// Cleared when a tick finds no living players; nothing in this class sets it back to true, so
    /// the clock then stays stopped.
    /// </summary>
    bool m_isTimeGoing = true;

    /// <summary>
    /// The elapsed seconds at the last minute tick and the hour seen at that tick; they drive the
    /// per-minute syncs and the once-per-hour events.
    /// </summary>
    int m_lastTickSeconds, m_lastHour;

    public GameState State => m_state;
    public int Difficulty => m_difficulty;
    public IEnumerable<Transaction> PositiveTransactions => m_positiveTransactions;
    public IEnumerable<Transaction> NegativeTransactions => m_negativeTransactions;

    public IEmittable<GameTimeState> TimeEmitter => m_gameTimeEmitter;
    public IEmittable<int> MoneyEmitter => m_moneyEmitter;
    public IEmittable<IEnumerable<MissionModel>> MissionModelsEmitter => m_missionModelsEmitter;

    private void Awake()
    {
        m_view = GetComponent<PhotonView>();
        m_state = GameState.Ready;
        m_missionStateReceiver = new Receiver<MissionStateData>(OnMissionReceive);
        m_missionSubscriptions = new Dictionary<int, System.IDisposable>();
        m_missionModels = new List<MissionModel>();
        m_missionObjects = new List<MissionObject>();
        m_todayTransactions = new List<Transaction>();
        m_positiveTransactions = new List<Transaction>();
        m_negativeTransactions = new List<Transaction>();
        m_missionModelsEmitter = new Emitter<IEnumerable<MissionModel>>(m_missionModels);
        m_gameTimeEmitter = new Emitter<GameTimeState>(new GameTimeState(0,0));
        m_moneyEmitter = new Emitter<int>(0);
    }

    public void SetState(GameState pState) => m_view.RPC("RPCSetState", RpcTarget.AllBufferedViaServer, pState);
    public void SetMoney(int pMoney)
    {
        // Applied locally at once, so m_money is current for the caller's next step. It is then
        // sent buffered to all clients, and this client applies the same value again when the RPC
        // arrives.
        RPCSetMoney(pMoney);
        m_view.RPC("RPCSetMoney", RpcTarget.AllBufferedViaServer, pMoney);
    }
    public void SetDifficulty(int pDifficulty)
    {
        m_difficulty = pDifficulty;
        m_view.RPC("RPCSetDifficulty", RpcTarget.AllBufferedViaServer, pDifficulty);
    }

    private void Update()
    {
        // Only the view owner runs the clock; other clients follow it through RPCSyncTime.
        if (!m_view.IsMine) { return; }
        if (!m_isTimeGoing) { return; }
        // Game time advances by TIME_PER_REAL_TIME game seconds per real second.
        m_elapsedSeconds += Time.deltaTime * GameValueProvider.GetSingle(GameValue.TIME_PER_REAL_TIME);
        // A tick happens once at least 60 game seconds have passed since the last one, so clients
        // are synced about once per game minute.
        if (m_lastTickSeconds + 60 <= m_elapsedSeconds)
        {
            if (PlayerController.GetAlivePlayerCount() == 0)
            {
                m_isTimeGoing = false;
                return;
            }

            m_lastTickSeconds = (int)m_elapsedSeconds;
            m_view.RPC("RPCSyncTime", RpcTarget.AllViaServer, m_date, m_elapsedSeconds);

            GameTimeState state = new GameTimeState(m_date, m_elapsedSeconds);

            // Hour events fire only on the tick where the hour changes, and never on date 0.
            // Moving from 17:59 to 18:00 compares 18 against the three configured hours exactly
            // once.
            if(m_lastHour != state.Hours && m_date != 0)
            {
                if(state.Hours == GameValueProvider.GetSingle(GameValue.TIME_WARNING)) { DayWarning(); }
                if(state.Hours == GameValueProvider.GetSingle(GameValue.TIME_GATE_WARNING)) { GateWarning(); }
                if(state.Hours == GameValueProvider.GetSingle(GameValue.TIME_END)) { DayEnd(); }
            }

            m_lastHour = state.Hours;
        }
    }

    private void OnMissionReceive(MissionStateData pData)
    {
        m_missionModelsEmitter.SetValue(m_missionModels);
    }

    public bool AcceptMission(MissionData pData)
    {
        // At the limit, a mission that is already accepted still counts as success, but a new one
        // is refused.
        if (m_missionModels.Count >= GameValueProvider.GetSingle(GameValue.MAX_MISSION_COUNT))
        {
            if (m_missionModels.Where(model => model.Data.ID == pData.ID).Any()) { return true; }
            return false;
        }
        // RPCAddModel ignores an ID already in the list, so re-accepting below the limit also
        // returns true without adding a duplicate.
        m_view.RPC("RPCAddModel", RpcTarget.AllBufferedViaServer, pData.ID);
        return true;
    }

    public bool IsClearable(int pID)
    {
        var where = m_missionModels.Where(model => model.Data.ID == pID);
        if (!where.Any()) { return false; }
        return where.First().IsClearable();
    }

    public bool CheckPlayerCountForNextDay(int pCount)
    {
        // True when the number of living players inside the team base is at most pCount.
        if (PlayerController.GetAliveAndInTeamBasePlayerCount() > pCount) { return false; }
        return true;
    }

    public void NextDay()
    {
        // Only the owner settles and starts days. EndDay must run before StartDay, because the
        // result shows m_date + 1 and StartDay then increments the date.
        if (!m_view.IsMine) { return; }

        EndDay();
        StartDay();
    }

    public void StartDay()
    {
        Debug.Log("Starting Day");
        m_date++;

        // Money at the start of the day, shown as the opening balance in the next day result.
        m_dayInitialMoney = m_money;
        ResetTime();
        m_todayTransactions.Clear();

        IMissionFactory missionFactory = DependencyInjection.ServiceProvider.Global.GetService<IMissionFactory>();
        IMonsterFactory monsterFactory = DependencyInjection.ServiceProvider.Global.GetService<IMonsterFactory>();

        IEnumerable<MissionData> dailyMission = missionFactory.LoadDailyMission(m_date);
        foreach (MissionData data in dailyMission)
        {
            MissionPoint point = MissionPoint.GetMissionPoint(data.MissionPoint);
            MissionObject missionObject = MissionObject.SpawnMissionObject(data.ID, point.transform.position);
            m_missionObjects.Add(missionObject);
        }

        int spawnerCount = missionFactory.GetDailySpawnerCount(m_date, m_difficulty);
        List<MonsterSpawner> monsterSpawners = MonsterSpawner.GetDailyMonsterSpawners();

        // Each pick removes its spawner from the list, so the spawners used are all distinct.
        for (int i = 0; i < spawnerCount; i++)
        {
            int randomValue = Random.Range(0, monsterSpawners.Count);
            MonsterSpawner spawner = monsterSpawners[randomValue];
            monsterSpawners.RemoveAt(randomValue);

            MonsterSpawnData monsterSpawnData = monsterFactory.LoadRandomMonsterSpawnData();
            spawner.Spawn(monsterSpawnData, -1);
            Debug.Log("Spawning Monster");
        }
        
        Debug.Log("Start Day Finished");
    }

    public void DayWarning()
    {
        IMonsterFactory monsterFactory = DependencyInjection.ServiceProvider.Global.GetService<IMonsterFactory>();
        List<MonsterSpawner> monsterSpawners = MonsterSpawner.GetDailyMonsterSpawners();
        // Half of the available spawners, rounded down; 5 spawners give 2.
        int spawnerCount = monsterSpawners.Count / 2;

        for (int i = 0; i < spawnerCount; i++)
        {
            int randomValue = Random.Range(0, monsterSpawners.Count);
            MonsterSpawner spawner = monsterSpawners[randomValue];
            monsterSpawners.RemoveAt(randomValue);

            MonsterSpawnData monsterSpawnData = monsterFactory.LoadRandomMonsterSpawnData();
            spawner.Spawn(monsterSpawnData, -1);
        }

        // Plays the gate-close sound on every client after the spawns.
        m_view.RPC("RPCGateClose", RpcTarget.All);
    }

    [PunRPC]
    void RPCGateClose()
    {
        SoundSystem.Gate_Close.PlayLocal();
    }

    public void GateWarning()
    {
        m_view.RPC("RPCGateWarning", RpcTarget.All);
    }

    [PunRPC]
    void RPCGateWarning()
    {
        SoundSystem.Gate_Warning.PlayLocal();
    }

    void DayEnd()
    {
        m_view.RPC("RPCResetNextDayObject", RpcTarget.AllViaServer);
    }

    [PunRPC]
    void RPCResetNextDayObject()
    {
        // Switching the object off and on re-runs its OnDisable and OnEnable on every client.
        Component nextDay = FindObjectOfType<NextDayObject>();
        nextDay.gameObject.SetActive(false);
        nextDay.gameObject.SetActive(true);
    }

    /// <summary>
    /// Destroys every monster, item object and object tagged ZombieDead through PhotonNetwork, so
    /// they go away for all clients.
    /// </summary>
    void CleanMap()
    {
        Monster[] monsters = FindObjectsOfType<Monster>();
        foreach (Monster monster in monsters)
        {
            PhotonNetwork.Destroy(monster.gameObject);
        }
        Debug.Log($"Cleaned {monsters.Length} monsters");

        ItemObject[] items = FindObjectsOfType<ItemObject>();
        foreach (ItemObject item in items)
        {
            PhotonNetwork.Destroy(item.gameObject);
        }
        Debug.Log($"Cleaned {items.Length} item");

        GameObject[] deads = GameObject.FindGameObjectsWithTag("ZombieDead");
        foreach (var dead in deads)
        {
            PhotonNetwork.Destroy(dead);
        }
        Debug.Log($"Cleaned {deads.Length} monster dead");
    }

    public void EndDay()
    {
        Debug.Log("Ending Day");

        CleanMap();
        foreach (var missionObject in m_missionObjects)
        {
            missionObject.Destroy();
        }
        m_missionObjects.Clear();

        // Sends one buffered removal per accepted mission, iterating over a snapshot of the list.
        foreach (var item in m_missionModels.ToArray())
        {
            m_view.RPC("RPCRemoveModel", RpcTarget.AllBufferedViaServer, item.Data.ID);
        }

        int houseFee = (int)GameValueProvider.GetSingle(GameValue.PAY_DAY_END);
        // Food is charged per living player in the team base; PAY_FOOD 10 with 3 such players
        // costs 30.
        int foodFee = (int)(GameValueProvider.GetSingle(GameValue.PAY_FOOD) * PlayerController.GetAliveAndInTeamBasePlayerCount());
        int currentMoney = m_money;

        // Food is paid and players are fed only if money strictly exceeds the fee, so 30 against a
        // fee of 30 skips both. The house fee below is always taken, so money can go negative.
        if (currentMoney > foodFee)
        {
            currentMoney -= foodFee;
            m_todayTransactions.Add(new Transaction(IconTypes.Feed, GameTextLoader.Load(9102), -foodFee));
            m_view.RPC("RPCFeed", RpcTarget.AllViaServer);
        }

        currentMoney -= houseFee;
        m_todayTransactions.Add(new Transaction(IconTypes.Home, GameTextLoader.Load(9101), -houseFee));

        // SetMoney applies the value locally before sending the RPC, so m_money below already
        // holds the new balance.
        SetMoney(currentMoney);

        // The result carries the coming date, m_date + 1, because StartDay increments the date
        // afterwards.
        DayResultModel dayResultModel = new DayResultModel(m_date + 1, m_dayInitialMoney, m_money, m_todayTransactions.ToArray());
        m_view.RPC("RPCShowResult", RpcTarget.AllViaServer, dayResultModel);
        Debug.Log("End Day Finished");
    }
    
    [PunRPC]
    void RPCShowResult(DayResultModel pModel)
    {
        // Each client adds the day's negative amounts to its cumulative NegativeTransactions list.
        foreach (var transaction in pModel.Transactions)
        {
            if(transaction.Amount < 0)
            {
                m_negativeTransactions.Add(transaction);
            }
        }
        ServiceProvider.Global.GetService<IScreenEffect>().EndFading();
        ServiceProvider.Global.GetService<IDayResultPresenter>().Bind(pModel);
    }

    [PunRPC]
    void RPCFeed()
    {
        // Runs on each client for its own player only, and skips feeding when that player is dead.
        PlayerController controller = PlayerController.GetMyController();
        if (controller.IsDead) { return; }
        controller.GetComponent<IPlayerModel>().AddHunger(GameValueProvider.GetSingle(GameValue.HUNGER_FEED_AMOUNT));
    }

    public MissionModel GetModel(int pID)
    {
        var find = m_missionModels.Where(model => model.Data.ID == pID);
        if (!find.Any()) { return null; }

        return find.First();
    }

    public void ClearMission(int pID, Vector2 pPosition)
    {
        // Nothing happens unless the mission is accepted and reports itself clearable.
        if (!IsClearable(pID)) { return; }

        MissionData data = ServiceProvider.Global.GetService<IMissionFactory>().LoadMissionData(pID);

        if (data.IsRewardGun)
        {
            // For gun rewards the master client spawns an item at pPosition and passes data.Reward
            // as its ID; other rewards are added as money.
            m_view.RPC("RPCSpawnItem", RpcTarget.MasterClient, pPosition, data.Reward);
        }
        else
        {
            SetMoney(m_money + data.Reward);
            // The transaction is recorded on the master client first, and the master then forwards
            // it to the others.
            m_view.RPC("RPCAddMissionTransaction", RpcTarget.MasterClient, data.Owner, data.Reward);
        }

        m_view.RPC("RPCRemoveModel", RpcTarget.AllBufferedViaServer, pID);
        m_view.RPC("RPCMissionClear", RpcTarget.All);
    }

    [PunRPC]
    void RPCMissionClear()
    {
        SoundSystem.Mission_Deposit.PlayLocal();
    }

    [PunRPC]
    void RPCAddMissionTransaction(string pOwner, int pReward)
    {
        m_todayTransactions.Add(new Transaction(IconTypes.Person, pOwner, pReward));
        m_positiveTransactions.Add(new Transaction(IconTypes.Person, pOwner, pReward));
        // Only the master rebroadcasts, and with OthersBuffered, so each other client, late
        // joiners included, records the transaction once.
        if (PhotonNetwork.IsMasterClient)
            m_view.RPC("RPCAddMissionTransaction", RpcTarget.OthersBuffered, pOwner, pReward);
    }

    [PunRPC]
    void RPCSpawnItem(Vector2 pPosition, int pReward)
    {
        Component item = ItemUtility.SpawnItem(pPosition, pReward);
        // Starts invisible, then over 0.3 seconds grows to full size while dropping to 2 units
        // below pPosition.
        item.transform.localScale = new Vector3(0,0,0);
        item.transform.DOMoveY(pPosition.y - 2, 0.3f);
        item.transform.DOScale(1, 0.3f);
    }

    public void AddMissionModelCounter(int pId, int pAddAmount)
    {
        m_view.RPC("RPCUpdateModel", RpcTarget.AllBufferedViaServer, pId, pAddAmount);
    }

    public void ResetTime()
    {
        if (!m_view.IsMine) { return; }
        // TIME_START is in hours, so a value of 8 gives 28800 seconds.
        m_elapsedSeconds = GameValueProvider.GetSingle(GameValue.TIME_START) * 60 * 60;
        // Resetting m_lastTickSeconds keeps the next minute tick from firing right after the reset.
        m_lastTickSeconds = (int)m_elapsedSeconds;
        m_view.RPC("RPCSyncTime", RpcTarget.AllViaServer, m_date, m_elapsedSeconds);
    }

    [PunRPC]
    void RPCAddModel(int pID)
    {
        // A repeated ID leaves the list unchanged.
        if(m_missionModels.Where(model => model.Data.ID == pID).Any()) { return; }

        MissionModel model = ServiceProvider.Global.GetService<IMissionFactory>().LoadMissionModel(pID);
        m_missionModels.Add(model);
        m_missionModelsEmitter.SetValue(m_missionModels);
        // The subscription is stored by ID so it can be disposed on removal; any state change of
        // the model re-emits the whole list through OnMissionReceive.
        m_missionSubscriptions[pID] = model.StateEmitter.Subscribe(m_missionStateReceiver);
        model.Init();

        SoundSystem.Mission_Deposit.PlayLocal();
        // Only the view owner calls Activate; other clients only Init their copy.
        if (m_view.IsMine)
        {
            model.Activate();
        }
    }

    [PunRPC]
    void RPCRemoveModel(int pID)
    {
        // Unknown IDs are ignored, so a second removal of the same ID does nothing.
        if (!m_missionModels.Where(model => model.Data.ID == pID).Any()) { return; }
        m_missionModels.RemoveAll(model => model.Data.ID == pID);
        m_missionSubscriptions[pID].Dispose();
        m_missionSubscriptions.Remove(pID);
        m_missionModelsEmitter.SetValue(m_missionModels);
    }

    [PunRPC]
    void RPCUpdateModel(int pID, int pAddCount)
    {
        if (!m_missionModels.Where(model => model.Data.ID == pID).Any()) { return; }
        m_missionModels.Where(model => model.Data.ID == pID).First().AddCount(pAddCount);
    }

    [PunRPC]
    void RPCSyncTime(int pDate, float pTime)
    {
        // On a date change, blocking objects whose target day has been reached are destroyed on
        // this client. LastValue is read here, before SetValue below replaces it.
        if (m_gameTimeEmitter.LastValue.Dates != pDate)
        {
            DayBlockingObject[] objs = FindObjectsOfType<DayBlockingObject>();
            foreach (var item in objs)
            {
                if(item.TargetDay <= pDate)
                {
                    Debug.Log($"Killed {item.TargetDay}");
                    Destroy(item.gameObject);
                }
            }
        }
        m_gameTimeEmitter.SetValue(new GameTimeState(pDate, pTime));

        // The owner's own date and time are the source, so only other clients copy them.
        if (m_view.IsMine) { return; }
        m_date = pDate;
        m_elapsedSeconds = pTime;
    }

    [PunRPC]
    void RPCSetState(GameState pState)
    {
        m_state = pState;
    }

    [PunRPC]
    void RPCSetMoney(int pMoney)
    {
        m_money = pMoney;
        m_moneyEmitter.SetValue(pMoney);
    }

    [PunRPC]
    void RPCSetDifficulty(int pDifficulty)
    {
        m_difficulty = pDifficulty;
    }

    public void RequireSync()
    {
        m_view.RPC("RPCRequireSync", RpcTarget.All);
    }

    [PunRPC]
    void RPCRequireSync()
    {
        // Each client resends the health of its own player only.
        PlayerController.GetMyController().GetComponent<PhotonEntity>().SyncHealth();
    }
}
