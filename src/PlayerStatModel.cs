/*
 * Groups stat decorators under an ID so they can be added to or removed from PlayerStat together.
 * Clone makes a deep copy with fresh decorator objects.
 */
using System.Collections.Generic;

public class PlayerStatModel
{
    public int ID { get; }

    private List<PlayerStatDecorator> m_decorators;

    /// <summary>
    /// Exposes the stored list itself, not a copy.
    /// </summary>
    public IEnumerable<PlayerStatDecorator> Decorators => m_decorators;

    public PlayerStatModel(int pID, List<PlayerStatDecorator> pDecorators)
    {
        ID = pID;
        // The caller's list is stored as given, so later changes to that list show up here.
        m_decorators = pDecorators;
    }

    /// <summary>
    /// A clone's decorators are new instances, so adding or removing the clone in PlayerStat never
    /// touches the original's entries.
    /// </summary>
    public virtual PlayerStatModel Clone()
    {
        var decList = new List<PlayerStatDecorator>();
        foreach(var dec in m_decorators)
        {
            decList.Add(new PlayerStatDecorator(dec.Type, dec.Value));
        }

        return new PlayerStatModel(ID, decList);
    }
}
