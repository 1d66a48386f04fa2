/*
 * Stub provider: each key's value is ten times its current level in the given dictionary, and the
 * mode comes back as set.
 */
using System.Collections.Generic;
using UnityEngine;
public struct MockSkillValueProvider : ISkillValueProvider
{
    private Dictionary<string, SkillValueInfo> m_infoByKey;
    private string m_mode;

    public MockSkillValueProvider(string pMode, Dictionary<string, SkillValueInfo> pInfo)
    {
        m_infoByKey = pInfo;
        m_mode = pMode;
    }
    public string GetMode()
    {
        return m_mode;
    }

    public float GetValue(string pKey)
    {
        // Current level 3 yields 30; a key not in the dictionary throws.
        return m_infoByKey[pKey].CurrentLevel * 10;
    }
}
