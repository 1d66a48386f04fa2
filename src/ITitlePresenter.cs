/// <summary>
/// Bound to a view, a model and a loading screen. Handles title-screen events: each submenu (join,
/// create, character) has an open handler, an exit handler, and a handler that carries the chosen
/// value.
/// </summary>
public interface ITitlePresenter
{
    void BindView(ITitleView pView);
    void BindModel(ITitleModel pModel);
    void BindLoadingScreen(ILoadingScreen pLoadingScreen);
    void OnJoinRoomButton();
    void OnJoinRoomExitButton();
    void OnJoinRoom(string pRoomName);
    void OnExitGameButton();
    void OnCreateRoomButton();
    void OnCreateRoomExitButton();
    void OnCreateRoom(int pDifficulty);
    void OnCharacterSelectButton();
    void OnCharacterSelectExitButton();
    void OnCharacterSelect(int pCharacterIndex);
    void Show();
    void Hide();
}
