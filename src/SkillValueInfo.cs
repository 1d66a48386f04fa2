/// <summary>
/// Holds a skill's level and its table of values per level; GetValue indexes the table by level, so
/// level 1 over {0, 1} gives 1. ReadonlySkillValueInfo copies the level but shares the same array.
/// Later SetLevel calls therefore don't reach it, while changes to the array entries do.
/// </summary>
public class SkillValueInfo
{
    int m_level;

    public int CurrentLevel => m_level;
    public readonly float[] Values;

    public SkillValueInfo(int pLevel, float[] pValues)
    {
        m_level = pLevel;
        Values = pValues;
    }

    public float GetValue()
    {
        return Values[CurrentLevel];
    }

    public void SetLevel(int pLevel)
    {
        m_level = pLevel;
    }
}

public struct ReadonlySkillValueInfo
{
    public int CurrentLevel { get; }
    public float[] Values { get; }

    public ReadonlySkillValueInfo(SkillValueInfo pValueInfo)
    {
        CurrentLevel = pValueInfo.CurrentLevel;
        Values = pValueInfo.Values;
    }

    public ReadonlySkillValueInfo(int pLevel, float[] pValues)
    {
        CurrentLevel = pLevel;
        Values = pValues;
    }
}
