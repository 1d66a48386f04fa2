/*
 * Plays one-shot sounds and a single background track on every client. In Awake, clips are indexed
 * by name from the SoundSetting resource. A one-shot takes a pooled audio object, plays it at a
 * position and pitch, and returns it to the pool three seconds later. Music uses one non-spatial
 * AudioSource that is started or stopped through an RPC sent to all clients, with "-" meaning
 * stop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

public class PhotonSoundManager : MonoBehaviour
{
    /// <summary>
    /// Keys are sound names. A duplicate name in the SoundSetting asset makes the Add call in Awake
    /// throw.
    /// </summary>
    private Dictionary<string, SoundPair> m_clipBySound;

    private PhotonView        m_photonView;
    private SimpleObjectPool  m_soundPool;
    private AudioSource       m_globalBGM;

    private void Awake()
    {
        var audioPrefab = Resources.Load<GameObject>(PrefabPath.Sound);
        m_photonView    = GetComponent<PhotonView>();
        m_soundPool     = new SimpleObjectPool("Sound", audioPrefab);
        m_globalBGM     = Instantiate(audioPrefab).GetComponent<AudioSource>();
        m_globalBGM.transform.SetParent(transform);
        // A spatialBlend of 0 makes the music fully 2D, so its volume does not depend on where the
        // listener is.
        m_globalBGM.spatialBlend = 0;
        m_globalBGM.Stop();
        m_clipBySound   = new Dictionary<string, SoundPair>();

        var asset       = Resources.Load<SoundSetting>("Sounds/SoundSetting");
        foreach (var pair in asset.GetSounds())
        {
            m_clipBySound.Add(pair.Name, pair);
        }
    }

    public void PlaySoundGlobal(string pSoundName, float pPitch, Vector3 pPosition)
    {
        // The sound is played locally first, so the caller hears it without a network round trip,
        // and then the other clients are told.
        RPCPlaySoundGlobal (pSoundName, pPitch, pPosition);
        m_photonView.RPC(nameof(RPCPlaySoundGlobal), RpcTarget.Others, pSoundName, pPitch, pPosition);
    }

    public void PlayBGMGlobal(string pSoundName)
    {
        // RpcTarget.All includes the sender, so no direct local call is needed.
        m_photonView.RPC(nameof(RPCPlayBGMGlobal), RpcTarget.All, pSoundName);
    }

    public void StopBGMGlobal()
    {
        // "-" is the stop marker, so a sound named "-" could never be played as music.
        m_photonView.RPC(nameof(RPCPlayBGMGlobal), RpcTarget.All, "-");
    }

    [PunRPC]
    private void RPCPlayBGMGlobal(string pSoundName)
    {
        if (pSoundName == "-")
        {
            m_globalBGM.Stop();
            return;
        }

        m_globalBGM.clip    = GetClip(pSoundName);
        m_globalBGM.Play ();
    }

    [PunRPC]
    private void RPCPlaySoundGlobal(string pSoundName, float pPitch, Vector3 pPosition)
    {
        var soundSource             = m_soundPool.Get();
        soundSource.gameObject.SetActive(true);
        var audioSource             = soundSource.GetComponent<AudioSource>();
        audioSource.clip            = GetClip(pSoundName);
        audioSource.pitch           = pPitch;
        audioSource.transform.position = pPosition;
        audioSource.Play            ();

        // The source goes back to the pool after a fixed three seconds, whatever the length of the
        // clip.
        StartCoroutine(ReturnSource(soundSource));
    }

    private IEnumerator ReturnSource(GameObject pGameObject)
    {
        yield return new WaitForSeconds(3);

        // Nothing is returned if OnDestroy has already nulled the pool or the sound object has
        // been destroyed in the meantime.
        if (m_soundPool == null || pGameObject == null)
            yield break;

        m_soundPool.Return(pGameObject);
    }

    private AudioClip GetClip(string pName)
    {
        if(m_clipBySound.TryGetValue(pName, out var pair))
        {
            return pair.GetClip();
        }

        // An unknown name throws instead of playing nothing. When the call comes from an RPC, it
        // throws on each receiving client.
        throw new KeyNotFoundException($"Sound with {pName} is not found");
    }

    private void OnDestroy()
    {
        m_soundPool.DestroyPool();
        m_soundPool             = null;
    }
}
