/*
 * Defines a ScriptableObject that lists named clip sets, each with a rule for choosing a clip.
 * Under the Random rule a clip is picked at random; otherwise clips are played in rotation.
 * GetSounds hands out clones, so each caller keeps its own rotation index while the clip arrays
 * are shared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SoundPair
{
    [SerializeField] private string m_name;
    [SerializeField] private AudioClip[] m_clip;
    [SerializeField] private SoundPlayRuleType m_rule;

    /// <summary>
    /// Rotation position. It is not serialized and each clone starts at 0.
    /// </summary>
    private int m_index;

    public string Name
    {
        get
        {
            return m_name;
        }
    }

    public AudioClip GetClip()
    {
        if(m_rule == SoundPlayRuleType.Random)
        {
            return m_clip.Random();
        }
        else
        {
            // Wraps before reading. Example: with 3 clips the order is 0, 1, 2, 0, and so on.
            if (m_index >= m_clip.Length)
                m_index = 0;
            return m_clip[m_index++];
        }
    }

    public SoundPair Clone()
    {
        return new SoundPair()
        {
            m_name = this.m_name,
            m_clip = this.m_clip,
            m_rule = this.m_rule,
        };
    }
}

[CreateAssetMenu(fileName = "SoundSetting", menuName = "ScriptableObjects/SoundSetting", order = 2)]
public class SoundSetting : ScriptableObject
{
    [SerializeField]
    private List<SoundPair> m_sounds;

    public List<SoundPair> GetSounds()
    {
        return m_sounds.Select(sound => sound.Clone()).ToList();
    }
}
