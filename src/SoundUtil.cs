/*
 * Gives a named handle for one sound. Global playback goes through PhotonSoundManager with a
 * position and a pitch that defaults to 1.0, and local playback goes through LocalSoundManager by
 * name only.
 */
using UnityEngine;

public class SoundUtil
{
    private string m_name;

    public SoundUtil(string pName)
    {
        m_name = pName;
    }

    public void PlayGlobal(Vector3 pPosition)
    {
        UnitySingletonHelper<PhotonSoundManager>.GetOrFind().PlaySoundGlobal(m_name, 1.0f, pPosition);
    }

    public void PlayGlobal(Vector3 pPosition, float pPitch)
    {
        UnitySingletonHelper<PhotonSoundManager>.GetOrFind().PlaySoundGlobal(m_name, pPitch, pPosition);
    }

    public void PlayLocal()
    {
        UnitySingletonHelper<LocalSoundManager>.GetOrFind().PlaySoundLocal(m_name);
    }
}
