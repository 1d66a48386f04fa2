/*
 * Runs the title screen by passing button clicks to the model and view, and by reacting to
 * connection states and errors that the model's emitters push back. BindView, BindModel and
 * BindLoadingScreen must all run before Start, because Start calls the model's OnStart and the
 * handlers use all three references directly. Creating or joining a room shows the loading screen,
 * and a ConnectedLobby or ConnectedRoom state hides it again.
 */
using UnityEngine;

public class TitlePresenter : MonoBehaviour, ITitlePresenter, IReceiver<PhotonState>, IReceiver<PhotonError>
{
    private ITitleView m_view;
    private ITitleModel m_model;
    private ILoadingScreen m_loadingScreen;

    public void BindView(ITitleView pView)
    {
        m_view = pView;
        m_view.HideCreateRoomMenu();
        m_view.HideJoinRoomMenu();
        m_view.ShowMainSelectMenu();
    }

    public void BindModel(ITitleModel pModel)
    {
        m_model = pModel;
        // Subscribing this instance sends the model's errors and states to the two OnReceive
        // overloads below.
        m_model.ErrorEmitter.Subscribe(this);
        m_model.StateEmitter.Subscribe(this);
    }

    private void Start()
    {
        m_model.OnStart();
    }

    public void BindLoadingScreen(ILoadingScreen pLoadingScreen)
    {
        m_loadingScreen = pLoadingScreen;
    }


    public void OnCreateRoomButton()
    {
        m_view.ShowCreateRoomMenu();
    }

    public void OnCreateRoom(int pDifficulty)
    {
        m_model.CreateRoom(pDifficulty);
        m_loadingScreen.ShowLoading();
    }

    public void OnJoinRoomButton()
    {
        m_view.ShowJoinRoomMenu();
    }

    public void OnJoinRoom(string pRoomName)
    {
        // If JoinRoom returns false, the join menu closes and no loading screen appears. If it
        // returns true, the loading screen stays up until a connected state arrives.
        if (m_model.JoinRoom(pRoomName))
        {
            m_loadingScreen.ShowLoading();
        }
        else
        {
            m_view.HideJoinRoomMenu();
        }
    }

    public void OnExitGameButton()
    {
        m_model.ExitGame();
    }

    public void OnJoinRoomExitButton()
    {
        m_view.HideJoinRoomMenu();
        m_view.ShowMainSelectMenu();
    }

    public void OnCreateRoomExitButton()
    {
        m_view.HideCreateRoomMenu();
        m_view.ShowMainSelectMenu();
    }

    public void OnReceive(PhotonState message)
    {
        switch (message)
        {
            // Start, the loading states and any unlisted state change nothing. Only the two
            // connected states act.
            default: break;
            case PhotonState.Start: break;
            case PhotonState.LoadingLobby: break;
            case PhotonState.LoadingRoom: break;

            case PhotonState.ConnectedLobby:
                m_loadingScreen.HideLoading();
                Show();
                break;

            case PhotonState.ConnectedRoom:

                m_loadingScreen.HideLoading();
                Hide();
                break;
        }
    }

    public void OnReceive(PhotonError message)
    {
        // ErrorType.None means there is nothing to report, so no popup is shown and the model is
        // not restarted.
        if (message.Type == ErrorType.None)
        {
            return;
        }

        // A Popup must exist in the scene. Its callback is empty, and the model's OnStart then
        // runs again.
        FindObjectOfType<Popup>().ShowPopup(new PopupModel(message.Message, () =>
        {
        }));

        m_model.OnStart();
    }

    public void Show()
    {
        m_view.Show();
        m_view.ShowMainSelectMenu();
        m_view.HideCreateRoomMenu();
        m_view.HideJoinRoomMenu();
    }

    public void Hide()
    {
        m_view.Hide();
    }



    public void OnCharacterSelectButton()
    {
        m_view.ShowCharacterMenu();

        // The stored index is read back so the menu opens on the current choice.
        var characterIndex = m_model.GetCharacter();
        m_view.BindCharacter(characterIndex);
    }

    public void OnCharacterSelectExitButton()
    {
        m_view.HideCharacterMenu();
    }

    public void OnCharacterSelect(int pCharacterIndex)
    {
        m_model.SetCharacter(pCharacterIndex);
        m_view.BindCharacter(pCharacterIndex);
    }
}
