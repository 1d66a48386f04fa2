/// <summary>
/// Title screen view: shows or hides the whole screen, the main menu and the join, create and
/// character submenus, and marks the chosen character.
/// </summary>
public interface ITitleView
{
    void Show();
    void Hide();
    void ShowMainSelectMenu();
    void ShowJoinRoomMenu();
    void ShowCreateRoomMenu();
    void HideJoinRoomMenu();
    void HideCreateRoomMenu();
    void HideMainSelectMenu();
    void HideCharacterMenu();
    void ShowCharacterMenu();
    void BindCharacter(int pSelectedCharacter);
}
