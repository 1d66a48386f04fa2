/*
 * Stores a mode and a per-key level table and builds value providers from them. GetValueInfo adds
 * a default entry the first time a key is asked for.
 */
using System.Collections.Generic;

public class MockSkillLevelController : ISkillLevelController
{
    string m_mode;
    Dictionary<string, SkillValueInfo> m_info;

    readonly int m_id;

    public MockSkillLevelController(int pId)
    {
        m_id = pId;
        m_info = new Dictionary<string, SkillValueInfo>();
    }
    public ISkillValueProvider CreateProvider()
    {
        return new MockSkillValueProvider(m_mode, m_info);
    }

    public ReadonlySkillValueInfo GetValueInfo(string pKey)
    {
        if (!m_info.ContainsKey(pKey))
        {
            // The default is level 1 over the values 0 and 1, so GetValue on it yields 1.
            m_info[pKey] = new SkillValueInfo(1, new float[2] { 0.0f, 1.0f });
        }
        return new ReadonlySkillValueInfo(m_info[pKey]);
    }

    public void SetMode(string pMode)
    {
        m_mode = pMode;
    }

    public void SetValueLevel(string pKey, int pLevel)
    {
        // Replaces any existing entry with one holding the same two values, which cover levels 0
        // and 1.
        m_info[pKey] = new SkillValueInfo(pLevel, new float[2] { 0.0f, 1.0f });
    }
}

public class MockSkillLevelControllerFactory : ISkillLevelControllerFactory
{
    public ISkillLevelController Create(int pId)
    {
        return new MockSkillLevelController(pId);
    }
}
