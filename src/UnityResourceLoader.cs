/*
 * Loads sprites by name from fixed Resources folders. Resources.Load returns null when nothing
 * matches.
 */
using UnityEngine;

public class UnityResourceLoader : IResourceLoader
{
    public Sprite LoadIcon(string pIconName)
    {
        return Resources.Load<Sprite>("Sprites/Icons/Common/" + pIconName);
    }

    public Sprite LoadSkillIcon(string pSkillName)
    {
        return Resources.Load<Sprite>("Sprites/Icons/Skills/" + pSkillName);
    }
}
