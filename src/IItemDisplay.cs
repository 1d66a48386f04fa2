/// <summary>
/// Display slot that binds an ItemObject, exposes it as Binded, and can be shown or hidden.
/// </summary>
public interface IItemDisplay
{
    ItemObject Binded { get; }
    void Show();
    void Hide();
    void Bind(ItemObject pObject);
}
