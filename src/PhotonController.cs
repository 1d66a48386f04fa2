/*
 * Runs the Photon connection lifecycle and publishes its progress to the UI and to GameController.
 * Start connects, OnConnectedToMaster joins the lobby, and OnJoinedLobby applies the nickname and
 * caches the lobby's rooms. The cached room list makes new room codes unique and lets JoinRoom
 * reject unknown names. CreateRoom, JoinRoom and LeaveRoom send requests and set LoadingRoom, and
 * the callbacks then update the state, the player list and the PlayerID properties. A change of
 * master client ends the session for everyone and reloads the scene.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;

using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonController : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Key used in both the room's and each player's custom properties.
    /// </summary>
    public static readonly string PlayerID = "PlayerID";

    /// <summary>
    /// Room codes are five random characters from this set.
    /// </summary>
    private static readonly string ROOM_CHARACTERS = "2346789ABDEFHJKMNPQRTUWXYZ";

    // ========

    private PhotonState m_state;
    private string m_lastError;

    private string m_roomCodeInput;
    private string m_nicknameInput;
    /// <summary>
    /// Kept from CreateRoom until OnCreatedRoom passes it to GameController.
    /// </summary>
    private int m_difficultyInput;

    private Emitter<PhotonState> m_photonStateEmitter;
    private Emitter<IEnumerable<Photon.Realtime.Player>> m_playerListEmitter;
    private Emitter<PlayerEvent> m_playerEventEmitter;
    private Emitter<PhotonError> m_errorEmitter;

    /// <summary>
    /// OnJoinedRoom replaces this list; after that, enter and leave callbacks change it in place,
    /// and the same instance is emitted each time.
    /// </summary>
    private List<Photon.Realtime.Player> m_playerList;
    /// <summary>
    /// Rooms known from lobby updates, keyed by name.
    /// </summary>
    private List<RoomInfo> m_roomList;

    private GameController m_gameController;

    // ========
    public IEmittable<PhotonState> StateEmitter => m_photonStateEmitter;
    public IEmittable<IEnumerable<Photon.Realtime.Player>> PlayerListEmitter => m_playerListEmitter;
    public IEmittable<PlayerEvent> PlayerEventEmitter => m_playerEventEmitter;
    public IEmittable<PhotonError> ErrorEmitter => m_errorEmitter;

    private void Awake()
    {
        m_playerList = new List<Photon.Realtime.Player>();
        m_roomList = new List<RoomInfo>();

        m_photonStateEmitter = new Emitter<PhotonState>(PhotonState.Start);
        m_playerListEmitter = new Emitter<IEnumerable<Photon.Realtime.Player>>(m_playerList);
        // Starting values are neutral: an event with no player and type None, and an empty error
        // of type None.
        m_playerEventEmitter = new Emitter<PlayerEvent>(new PlayerEvent(null, PlayerEventType.None));
        m_errorEmitter = new Emitter<PhotonError>(new PhotonError("", ErrorType.None));

        m_gameController = GetComponent<GameController>();

        SetState(PhotonState.Start);
    }

    private void Start()
    {
        PhotonNetwork.ConnectUsingSettings();
    }

    private void SetState(PhotonState pState)
    {
        m_state = pState;

        Debug.Log($"Photon State : {m_state}");
        m_photonStateEmitter.SetValue(pState);
    }

    public override void OnConnectedToMaster()
    {
        // The lobby is joined after every connection to the master server, so that room list
        // updates arrive.
        PhotonNetwork.JoinLobby();

        m_gameController.OnConnected();
    }

    /// <summary>
    /// The first update after joining the lobby holds every room; later ones hold only the rooms
    /// that changed.
    /// </summary>
    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        foreach (RoomInfo room in roomList)
        {
            // Any cached entry with the same name is removed first, so an update replaces its old
            // entry and a removed room simply disappears.
            m_roomList.RemoveAll((known) => known.Name == room.Name);
            if (!room.RemovedFromList)
            {
                m_roomList.Add(room);
            }
        }
    }

    public override void OnJoinedLobby()
    {
        // The cache is cleared because the next update will list every room again.
        m_roomList.Clear();
        PhotonNetwork.LocalPlayer.NickName = m_nicknameInput;

        SetState(PhotonState.ConnectedLobby);

        m_gameController.OnJoinLobby();
    }

    public void JoinLobby(string pNickname)
    {
        PhotonNetwork.ConnectUsingSettings();
        // The nickname is applied only in OnJoinedLobby, which runs after this connection
        // finishes.
        m_nicknameInput = pNickname;
    }

    private string CreateRandomRoomName()
    {
        StringBuilder roomNameBuilder = new StringBuilder();
        do
        {
            roomNameBuilder.Clear();
            for (int i = 0; i < 5; i++)
            {
                roomNameBuilder.Append(ROOM_CHARACTERS[UnityEngine.Random.Range(0, ROOM_CHARACTERS.Length)]);
            }
        } while (m_roomList.Any((RoomInfo room) => room.Name.Equals(roomNameBuilder.ToString())));

        return roomNameBuilder.ToString();
    }

    public void CreateRoom(int pDifficulty)
    {
        string roomName = CreateRandomRoomName();

        m_difficultyInput = pDifficulty;

        RoomOptions roomOptions = new RoomOptions
        {
            MaxPlayers = 4
        };

        PhotonNetwork.CreateRoom(roomName, roomOptions);

        // Stays LoadingRoom until OnJoinedRoom or OnCreateRoomFailed changes it.
        SetState(PhotonState.LoadingRoom);
    }

    public bool JoinRoom(string pName)
    {
        bool joinRoomSuccess = false;

        // A name missing from the lobby cache is refused without contacting the server, and a
        // popup shows it with localized text.
        if (m_roomList.Where((room) => room.Name == pName).Any() == false)
        {
            FindObjectOfType<Popup>().ShowPopup(new PopupModel("[" + pName + "] " + GameTextLoader.Load(999999), () => { }));
            return false;
        }

        try
        {
            joinRoomSuccess = PhotonNetwork.JoinRoom(pName);
        }
        catch (Exception e)
        {
            joinRoomSuccess = false;
            FindObjectOfType<Popup>().ShowPopup(new PopupModel(e.Message, () => { }));
        }

        // When the request could not be sent, the state is left unchanged.
        if (joinRoomSuccess == false)
        {
            return false;
        }

        SetState(PhotonState.LoadingRoom);

        return true;
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
        SetState(PhotonState.LoadingRoom);
    }

    public override void OnJoinedRoom()
    {
        SetState(PhotonState.ConnectedRoom);
        // Rebuilt from the room itself, so it includes the local player and everyone already
        // present.
        m_playerList = PhotonNetwork.CurrentRoom.Players.Values.ToList();
        m_playerListEmitter.SetValue(m_playerList);

        m_gameController.OnPlayerListUpdated(m_playerList);

        // The server numbers actors in join order from 1, so two players joining at once still get
        // different ids.
        PhotonHashtable customProperty = PhotonNetwork.CurrentRoom.CustomProperties;
        // Example: actor 3 writes PlayerID 2 to its own properties and 3 to the room's, so each
        // join overwrites the room value.
        int photonPlayerID = PhotonNetwork.LocalPlayer.ActorNumber - 1;

        customProperty[PlayerID] = photonPlayerID + 1;
        PhotonNetwork.CurrentRoom.SetCustomProperties(customProperty);

        PhotonHashtable hashtable = PhotonNetwork.LocalPlayer.CustomProperties;
        hashtable[PlayerID] = photonPlayerID;
        PhotonNetwork.LocalPlayer.SetCustomProperties(hashtable);

        m_gameController.OnJoinRoom();
    }

    public override void OnCreatedRoom()
    {
        m_gameController.OnCreateRoom(m_difficultyInput);

        PhotonHashtable customProperty = PhotonNetwork.CurrentRoom.CustomProperties;
        // The room value starts at 0; each join in OnJoinedRoom replaces it.
        customProperty[PlayerID] = 0;
        PhotonNetwork.CurrentRoom.SetCustomProperties(customProperty);
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        // After a failed join, the client goes back to the lobby and reports the failure as
        // FailedRoomJoin.
        PhotonNetwork.JoinLobby();
        m_errorEmitter.SetValue(new PhotonError(message, ErrorType.FailedRoomJoin));
        SetState(PhotonState.ConnectedLobby);
        m_lastError = message;
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        PhotonNetwork.JoinLobby();
        m_errorEmitter.SetValue(new PhotonError(message, ErrorType.FailedRoomCreate));
        SetState(PhotonState.ConnectedLobby);
        m_lastError = message;
    }


    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        // The list is changed in place, and the same instance is emitted again after the player
        // event.
        m_playerList.Add(newPlayer);
        m_playerEventEmitter.SetValue(new PlayerEvent(newPlayer, PlayerEventType.Join));

        m_playerListEmitter.SetValue(m_playerList);

        m_gameController.OnPlayerListUpdated(m_playerList);
        m_gameController.OnPlayerJoin(newPlayer);

        Debug.Log("Player Enter");
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        m_playerList.Remove(otherPlayer);
        m_playerEventEmitter.SetValue(new PlayerEvent(otherPlayer, PlayerEventType.Exit));

        m_playerListEmitter.SetValue(m_playerList);

        m_gameController.OnPlayerListUpdated(m_playerList);
        m_gameController.OnPlayerLeft(otherPlayer);

        Debug.Log("Player Left");
    }

    public override void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient)
    {
        // The new master closes the room, and then every client records the error, leaves,
        // disconnects and reloads the scene.
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.IsOpen = false;
        }

        ErrorCheck.SetError(ErrorMessageTypes.MasterClientLeave);
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }


}
