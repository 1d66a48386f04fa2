/// <summary>
/// Generic contract for receiving one event of type T per call.
/// </summary>
public interface IEventListener<T>
{
    void OnEvent(T pEvent);
}
