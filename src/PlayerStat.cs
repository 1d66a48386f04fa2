/*
 * Keeps stat totals as sums of decorators per type. Every add or remove rebuilds a dictionary of
 * totals, so GetValue is a single lookup, and any type with no decorator reads 0. Example:
 * decorators Damage 10 and Damage 5 give GetValue(Damage) = 15.
 */
using System.Collections.Generic;

public class PlayerStat : IPlayerStatProvider
{
    private List<PlayerStatDecorator> m_decorators;

    private Dictionary<PlayerStatType, float> m_statByType;

    public PlayerStat()
    {
        m_statByType = new Dictionary<PlayerStatType, float>();
        m_decorators = new List<PlayerStatDecorator>();
    }

    /// <summary>
    /// Adds every decorator of the model and recomputes once.
    /// </summary>
    public void AddStatModel(PlayerStatModel pModel)
    {
        foreach (var decorator in pModel.Decorators)
        {
            m_decorators.Add(decorator);
        }

        OnUpdated();
    }

    public void RemoveStatModel(PlayerStatModel pModel)
    {
        foreach (var decorator in pModel.Decorators)
        {
            // Removal matches by reference, so the same model instance that was added must be
            // passed. A clone has new decorator objects and removes nothing.
            m_decorators.Remove(decorator);
        }

        OnUpdated();
    }

    /// <summary>
    /// BaseDecorator를 제외한 나머지 스탯을 위한 Decorator를 추가합니다.
    /// </summary>
    public void AddDecorator(PlayerStatDecorator pDecorator)
    {
        m_decorators.Add(pDecorator);

        OnUpdated();
    }

    /// <summary>
    /// BaseDecorator를 제외한 나머지 스탯을 위한 Decorator를 삭제합니다.
    /// </summary>
    public void RemoveDecorator(PlayerStatDecorator pDecorator)
    {
        m_decorators.Remove(pDecorator);

        OnUpdated();
    }

    private void OnUpdated()
    {
        // Totals are rebuilt from scratch so removed decorators leave no trace.
        m_statByType.Clear();

        foreach (var decorator in m_decorators)
        {
            if (!m_statByType.ContainsKey(decorator.Type))
                m_statByType[decorator.Type] = 0;
            m_statByType[decorator.Type] += decorator.Value;
        }
    }

    public float GetValue(PlayerStatType pType)
    {
        if (m_statByType.TryGetValue(pType, out var result))
        {
            return result;
        }

        return 0.0f;
    }
}
