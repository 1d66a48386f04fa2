/// <summary>
/// Looks up item data and decorators by id.
/// </summary>
public interface IItemFactory
{
    /// <summary>
    /// Get item by target item's id.
    /// </summary>
    ItemData GetItem(int pID);

    /// <summary>
    /// Get item decorator by target decorator's id.
    /// </summary>
    ItemDecorator GetItemDecorator(int pID);
}
