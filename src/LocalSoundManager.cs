/*
 * Plays sounds on this client only. Two AudioSources are created from the sound prefab: one plays
 * one-shot effects, and the other loops background music. Clips are found by name in a table built
 * once from the SoundSetting resource.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalSoundManager : MonoBehaviour
{
    private Dictionary<string, SoundPair> m_clipBySound;
    private AudioSource m_localSource;
    private AudioSource m_bgmSource;
    private void Awake()
    {
        GameObject prefab = Resources.Load<GameObject>(PrefabPath.Sound);
        GameObject soundObj = Instantiate(prefab);

        m_localSource = soundObj.GetComponent<AudioSource>();

        GameObject backSound = Instantiate(prefab);
        m_bgmSource = backSound.GetComponent<AudioSource>();
        m_bgmSource.loop = true;
        // A spatial blend of 0 makes the music source fully 2D, so its volume does not depend on
        // the listener's position.
        m_bgmSource.spatialBlend = 0f;

        m_clipBySound = new Dictionary<string, SoundPair>();
        SoundSetting setting = Resources.Load<SoundSetting>("Sounds/SoundSetting");

        foreach (SoundPair sound in setting.GetSounds())
        {
            // Dictionary.Add throws if two sounds in the setting share a name.
            m_clipBySound.Add(sound.Name, sound);
        }
    }

    public void PlaySoundLocal(string pSoundName)
    {
        // Spatial blend is reset before each play, so effects are always heard in 2D.
        m_localSource.spatialBlend = 0f;
        m_localSource.PlayOneShot(GetClip(pSoundName));
    }

    public void PlayBGMLocal(string pSoundName)
    {
        m_bgmSource.clip = GetClip(pSoundName);
        m_bgmSource.Play();
    }

    public void StopBGMLocal()
    {
        m_bgmSource.Stop();
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException instead of returning a null clip, so the failure
    /// shows at the play call.
    /// </summary>
    private AudioClip GetClip(string pName)
    {
        if (m_clipBySound.TryGetValue(pName, out SoundPair sound))
        {
            return sound.GetClip();
        }
        throw new KeyNotFoundException("Sound with " + pName + " is not found");
    }
}
