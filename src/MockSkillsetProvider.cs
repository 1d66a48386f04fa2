/*
 * Stub skillset lookup that ignores the ID and always returns the same four skill IDs.
 */
using UnityEngine;

public class MockSkillsetProvider : ISkillsetProvider
{
    //KEY == SkillsetID
    public (int, int, int, int) LoadSkillset(int pID)
    {
        return (10002,10001,10001,10002);
    }
}
