/// <summary>
/// Network connection stages, from start through lobby loading to a connected room.
/// </summary>
public enum PhotonState
{
	Start,
	LoadingLobby,
	ConnectedLobby,
	LoadingRoom,
	ConnectedRoom,
}
