/// <summary>
/// Title logic: joining and creating rooms, choosing a character and exiting, with Photon error and
/// state emitters.
/// </summary>
public interface ITitleModel
{
    IEmittable<PhotonError> ErrorEmitter { get; }
    IEmittable<PhotonState> StateEmitter { get; }

    void OnStart();
    bool JoinRoom(string pRoomName);
    void CreateRoom(int pDifficulty);
    void SetCharacter(int pCharacter);
    int GetCharacter();
    void ExitGame();
}
