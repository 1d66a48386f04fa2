/*
 * Title-screen model that forwards room creation and joining to the network controller singleton
 * and re-emits its error and state messages through its own emitters, so views can subscribe
 * before any controller is found. Every action calls EnsureController first, and the subscriptions
 * are made only on the first call. The chosen character is stored in PlayerPrefs, and background
 * music stops once a room is created or joined.
 */
using System;
using UnityEngine;

public class TitleModel : ITitleModel,
    IReceiver<PhotonError>,
    IReceiver<PhotonState>
{
    public IEmittable<PhotonError> ErrorEmitter => m_photonErrorEmitter;
    public IEmittable<PhotonState> StateEmitter => m_photonStateEmitter;
    private PhotonController m_controller;
    private Emitter<PhotonError> m_photonErrorEmitter;
    private Emitter<PhotonState> m_photonStateEmitter;
    private IDisposable m_errorSubscription;
    private IDisposable m_stateSubscription;

    public TitleModel()
    {
        // Starting values let subscribers read something before the controller emits: an empty
        // error of type None and the Start state.
        m_photonErrorEmitter = new Emitter<PhotonError>(new PhotonError("", ErrorType.None));
        m_photonStateEmitter = new Emitter<PhotonState>(PhotonState.Start);
    }

    private void EnsureController()
    {
        // The singleton is looked up again on every call, but each subscription is made only once
        // for this model's lifetime.
        m_controller = UnitySingletonHelper<PhotonController>.GetOrFind();
        if(m_errorSubscription is null)
        {
            m_errorSubscription = m_controller.ErrorEmitter.Subscribe(this);
        }
        if(m_stateSubscription is null)
        {
            m_stateSubscription = m_controller.StateEmitter.Subscribe(this);
        }
    }

    public void CreateRoom(int pDifficulty)
    {
        EnsureController();
        m_controller.CreateRoom(pDifficulty);
        // Music stops right after the request, whatever the outcome; JoinRoom instead waits for a
        // successful result.
        UnitySingletonHelper<LocalSoundManager>.GetOrFind().StopBGMLocal();
    }

    public void ExitGame()
    {
        EnsureController();
        Application.Quit();
    }

    public bool JoinRoom(string pRoomName)
    {
        EnsureController();
        // Room names are matched in upper case, so "abcd" joins "ABCD".
        pRoomName = pRoomName.ToUpper();
        var isJoined = m_controller.JoinRoom(pRoomName);
        if(isJoined)
        {
            UnitySingletonHelper<LocalSoundManager>.GetOrFind().StopBGMLocal();
        }
        
        return isJoined;
    }

    public void OnReceive(PhotonState message)
    {
        m_photonStateEmitter.SetValue(message);
    }

    public void OnReceive(PhotonError message)
    {
        m_photonErrorEmitter.SetValue(message);
    }

    public void SetCharacter(int pCharacter)
    {
        PlayerPrefs.SetInt("ch", pCharacter);
    }

    /// <summary>
    /// The first read stores and returns 1; later reads return whatever was last saved.
    /// </summary>
    public int GetCharacter()
    {
        if(!PlayerPrefs.HasKey("ch"))
        {
            SetCharacter(1);
        }
        return PlayerPrefs.GetInt("ch");
    }

    public void OnStart()
    {
        UnitySingletonHelper<LocalSoundManager>.GetOrFind().PlayBGMLocal("Title_BGM");
    }
}
