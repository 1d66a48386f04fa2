/// <summary>
/// Player event kinds: none, leaving, or joining.
/// </summary>
public enum PlayerEventType
{
	None,
	Exit,
	Join,
}
