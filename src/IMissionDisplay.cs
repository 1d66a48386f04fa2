/// <summary>
/// Display slot that binds a MissionObject, exposes it as Binded, and can be shown or hidden.
/// </summary>
public interface IMissionDisplay
{
    MissionObject Binded { get; }
    void Bind(MissionObject pObject);
    void Show();
    void Hide();
}
