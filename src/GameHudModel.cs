/*
 * Gathers HUD data from the shooter, the player model, the game state controller, the game
 * controller and the item controller, and exposes it again as emitters the HUD view subscribes to.
 * Most values pass through repeaters unchanged, while game time and money arrive at receivers and
 * go out again as strings. Every upstream subscription is kept so Dispose can end them.
 */
using System;
using System.Collections.Generic;

public class GameHudModel : IGameHudModel, IDisposable
{
    /// <summary>
    /// Each repeater is passed to an upstream Subscribe and also returned as an IEmittable, so it
    /// sits on both sides of the data flow.
    /// </summary>
    private MessageRepeater<PlayerState> m_playerStateRepeater;
    private MessageRepeater<IEnumerable<PlayerState>> m_otherPlayerStateRepeater;
    private Emitter<string> m_timeEmitter;
    private Emitter<string> m_moneyEmitter;
    private MessageRepeater<ReloadState> m_reloadStateRepeater;
    private MessageRepeater<ShooterState> m_shooterStateRepeater;
    private MessageRepeater<IEnumerable<ItemData>> m_itemDataRepeater;
    private MessageRepeater<IEnumerable<MissionModel>> m_missionModelRepeater;

    /// <summary>
    /// These take time and money values from the state controller and forward them as text to the
    /// two string emitters.
    /// </summary>
    private Receiver<GameTimeState> m_gameTimeStateReceiver;
    private Receiver<int> m_moneyReceiver;

    private string m_roomCode;
    private List<IDisposable> m_subscriptions;

    public IEmittable<PlayerState> PlayerStateEmitter => m_playerStateRepeater;
    public IEmittable<IEnumerable<PlayerState>> OtherPlayersStateEmitter => m_otherPlayerStateRepeater;
    public IEmittable<string> TimeEmitter => m_timeEmitter;
    public IEmittable<string> MoneyEmitter => m_moneyEmitter;
    public string RoomCode => m_roomCode;

    public IEmittable<ReloadState> ReloadStateEmitter => m_reloadStateRepeater;
    public IEmittable<ShooterState> ShooterStateEmitter => m_shooterStateRepeater;

    public IEmittable<IEnumerable<ItemData>> ItemDataEmitter => m_itemDataRepeater;
    public IEmittable<IEnumerable<MissionModel>> MissionModelEmitter => m_missionModelRepeater;
    public GameHudModel(PlayerShooterController pShooter, IPlayerModel pPlayerModel, string pRoomCode, GameStateController pStateController, GameController pGameController, PlayerItemController pPlayerItemController)
    {
        // The constructor only forwards to Init, so all wiring happens at construction.
        Init(pShooter, pPlayerModel, pRoomCode, pStateController, pGameController, pPlayerItemController);
    }

    private void Init(PlayerShooterController pShooter, IPlayerModel pPlayerModel, string pRoomCode, GameStateController pStateController, GameController pGameController, PlayerItemController pPlayerItemController)
    {
        // Starting values are an empty PlayerState, a zeroed ReloadState, a shooter state with an
        // empty weapon name and id -1, empty strings for time and money, and null for the three
        // sequences.
        m_playerStateRepeater = new MessageRepeater<PlayerState>(new PlayerState());
        m_otherPlayerStateRepeater = new MessageRepeater<IEnumerable<PlayerState>>(null);
        m_timeEmitter = new Emitter<string>("");
        m_moneyEmitter = new Emitter<string>("");
        m_roomCode = pRoomCode;
        m_reloadStateRepeater = new MessageRepeater<ReloadState>(new ReloadState(0f, 0f, false));
        m_shooterStateRepeater = new MessageRepeater<ShooterState>(new ShooterState(new WeaponData("", -1), 0, 0, false));
        m_itemDataRepeater = new MessageRepeater<IEnumerable<ItemData>>(null);
        m_missionModelRepeater = new MessageRepeater<IEnumerable<MissionModel>>(null);

        m_gameTimeStateReceiver = new Receiver<GameTimeState>(OnGameTimeReceive);
        m_moneyReceiver = new Receiver<int>(OnMoneyReceive);

        m_subscriptions = new List<IDisposable>();

        
        // Subscribing comes last because the repeaters and receivers created above are the
        // subscribers passed in.
        m_subscriptions.Add(pShooter.ShooterStateEmitter.Subscribe(m_shooterStateRepeater));
        m_subscriptions.Add(pShooter.ReloadStateEmitter.Subscribe(m_reloadStateRepeater));
        m_subscriptions.Add(pStateController.TimeEmitter.Subscribe(m_gameTimeStateReceiver));
        m_subscriptions.Add(pStateController.MoneyEmitter.Subscribe(m_moneyReceiver));
        m_subscriptions.Add(pPlayerModel.StateEmitter.Subscribe(m_playerStateRepeater));
        m_subscriptions.Add(pGameController.PlayerStateEmitter.Subscribe(m_otherPlayerStateRepeater));
        m_subscriptions.Add(pPlayerItemController.ItemDataEmitter.Subscribe(m_itemDataRepeater));
        m_subscriptions.Add(pStateController.MissionModelsEmitter.Subscribe(m_missionModelRepeater)); 
    }


    private void OnGameTimeReceive(GameTimeState pState)
    {
        // The time text is whatever GameTimeState.ToString returns.
        m_timeEmitter.SetValue(pState.ToString());
    }

    private void OnMoneyReceive(int pMoney)
    {
        // C0 uses the current culture's currency format with no decimals; under en-US, 1500
        // becomes "$1,500".
        m_moneyEmitter.SetValue(pMoney.ToString("C0"));
    }

    /// <summary>
    /// Ends only the upstream subscriptions; subscribers to this model's emitters are ended by
    /// whoever holds them, as GameHudController does.
    /// </summary>
    public void Dispose()
    {
        foreach(var sub in m_subscriptions)
        {
            sub.Dispose();
        }

        m_subscriptions.Clear();
    }
 } 
