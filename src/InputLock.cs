/// <summary>
/// Carries no data; each instance is a lock token in GameInput, compared by reference.
/// </summary>
public class InputLock
{

}
