/*
 * Drives the client side of a networked session: on Awake it shows the title UI behind a loading
 * screen, and network callbacks then move it forward. Creating a room spawns the shared room
 * objects and sets the difficulty. Joining waits for the GameStateController to exist, spawns the
 * local player, and wires HUD, weapon and time updates to it. Player list changes wait until every
 * player's controller is present, then publish the states of the remote players through
 * PlayerStateEmitter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon.Realtime;
using Photon.Pun;
using DependencyInjection;

public class GameController : MonoBehaviour
{
    ILoadingScreen m_loadingScreen = null;
    ITitlePresenter m_titlePresenter;
    Emitter<IEnumerable<PlayerState>> m_playerStateEmitter;
    List<PlayerState> m_playerStateList;

    public IEmittable<IEnumerable<PlayerState>> PlayerStateEmitter => m_playerStateEmitter;

    private void Awake()
    {
        m_loadingScreen = DependencyInjection.ServiceProvider.Global.GetService<ILoadingScreen>();
        m_titlePresenter = PrefabUtility.Instantiate<ITitlePresenter>(PrefabPath.UI_Title);
        m_playerStateEmitter = new Emitter<IEnumerable<PlayerState>>(m_playerStateList);

        m_titlePresenter.BindModel(new TitleModel());
        m_titlePresenter.BindLoadingScreen(m_loadingScreen);
        m_loadingScreen.ShowLoading();
        m_titlePresenter.Show();
        m_playerStateList = new List<PlayerState>();
    }

    public void OnConnected()
    {
        
    }

    public void OnJoinLobby()
    {
        m_loadingScreen.HideLoading();
    }

    public void OnCreateRoom(int pDifficulty)
    {
        GameObject gameStateController = PhotonNetwork.InstantiateRoomObject(PrefabPath.GameStateController, new Vector3(0,0,0), Quaternion.identity, 0);
        PhotonNetwork.InstantiateRoomObject(PrefabPath.SoundManager, new Vector3(0, 0, 0), Quaternion.identity, 0);
        PhotonNetwork.InstantiateRoomObject(PrefabPath.BulletController, new Vector3(0, 0, 0), Quaternion.identity, 0);

        // SetDifficulty stores the value and sends a buffered RPC, so clients that join later
        // still receive it.
        gameStateController.GetComponent<GameStateController>().SetDifficulty(pDifficulty);
    }

    public void OnJoinRoom()
    {
        StartCoroutine(JoinRoutine());
    }

    IEnumerator JoinRoutine()
    {
        m_loadingScreen.ShowLoading();
        GameStateController gameStateController = UnitySingletonHelper<GameStateController>.GetOrFind();
        // The controller is a room object created by the room's creator, so on a joining client it
        // may not exist yet; this polls once per frame until it does.
        while (!gameStateController)
        {
            gameStateController = UnitySingletonHelper<GameStateController>.GetOrFind();
            Debug.Log("Wait");
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);


        GameStageTagObject teamBase = FindObjectOfType<GameStageObject>().GetTagObject(GameStageTag.TeamBase);

        // GetInt yields 0 when the "ch" key is absent, and 0 is mapped to character 1; a stored 3
        // spawns the prefab "Player_3".
        int chIndex = PlayerPrefs.GetInt("ch");
        if(chIndex == 0) { chIndex = 1; }

        GameObject go = PhotonNetwork.Instantiate($"Player_{chIndex}", teamBase.transform.position, Quaternion.identity);
        PlayerShooterController shooterController = go.GetComponent<PlayerShooterController>();
        IPlayerModel model = go.GetComponent<IPlayerModel>();
        PlayerController controller = go.GetComponent<PlayerController>();
        PlayerItemController itemController = go.GetComponent<PlayerItemController>();

        IPlayerStatModelFactory playerStatModelFactory = DependencyInjection.ServiceProvider.Global.GetService<IPlayerStatModelFactory>();


        IGameHudController gameHudController = PrefabUtility.Instantiate<IGameHudController>(PrefabPath.UI_GameHud);
        gameHudController.Init(new GameHudModel(shooterController, model, PhotonNetwork.CurrentRoom.Name, gameStateController, this, itemController));
        controller.EquipWeapon(playerStatModelFactory.GetPlayerDefaultWeaponID(gameStateController.Difficulty));
        gameStateController.TimeEmitter.Subscribe(controller.GameTimeStateReceiver);
        
        // Waits one frame after the wiring, then RequireSync asks every client to resend its own
        // player's health.
        yield return null;
        gameStateController.RequireSync();
        m_loadingScreen.HideLoading();
    }

    public void OnPlayerListUpdated(IEnumerable<Player> pPlayer)
    {
        // Only the count is passed on; the routine waits until that many PlayerController objects
        // are in the scene.
        StartCoroutine(PlayerWaitRoutine(pPlayer.Count()));
    }

    public void OnPlayerJoin(Player pPlayer)
    {
    }

    public void OnPlayerLeft(Player pPlayer)
    {
        BulletController bulletController = UnitySingletonHelper<BulletController>.GetOrFind();
        // The actor number is the key for the leaving player's entries in the bullet controller.
        bulletController.RemovePlayer(pPlayer.ActorNumber);
    }

    IEnumerator PlayerWaitRoutine(int pCount)
    {
        // With a count of 0 the wait is skipped and the sync runs at once.
        if (pCount != 0)
        {
            // Re-scans the scene every frame until the number of PlayerController objects equals
            // the expected count; with 3 players it keeps waiting while only 2 have spawned.
            for (PlayerController[] playerController = FindObjectsOfType<PlayerController>();playerController.Length != pCount ;playerController = FindObjectsOfType<PlayerController>())
            {
                yield return null;
            }
        }
        SyncPlayer();
    }

    public void SyncPlayer()
    {
        // The same list instance is cleared, refilled and re-emitted each time, so receivers
        // holding the enumerable see its contents change.
        m_playerStateList.Clear();
        foreach (PlayerController controller in FindObjectsOfType<PlayerController>())
        {
            // Only remote players are collected, and the local player's controller is skipped.
            if (!controller.PhotonView.IsMine)
            {
                m_playerStateList.Add(controller.State);
            }
        }
        m_playerStateEmitter.SetValue(m_playerStateList);
    }
}
