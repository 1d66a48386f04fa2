/*
 * Plays frame-by-frame sprite animations on a SpriteRenderer and picks the clip by state name.
 * SetAni builds the name-to-clip table from an AniSet and must run before any state change.
 * ChangeState restarts playback at frame zero, and Update advances one frame each time the elapsed
 * game time passes the clip's frame period. While the lock flag is set, ChangeState ignores
 * requests; the play-once flag lets Update release that lock when a non-looping clip ends. State
 * and heading changes are passed on through two emitters.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// State names passed to ChangeState; a name with no clip of that StateName in the AniSet is logged
/// and ignored.
/// </summary>
public static class AnimationState
{
    public static string IDLE = "IDLE";
    public static string DEATH = "DEATH";
    public static string WALK = "WALK"; 
    public static string HIT = "HIT";
    public static string ROLL = "ROLL";
    public static string JUMP_UP = "JUMP_UP";
    public static string DANCE = "DANCE";
}

public class AniPlayer : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer m_spriteRenderer;
    [SerializeField]
    EntityHeading m_heading;

    AniClip m_nowClip;
    Dictionary<string, AniClip> m_aniClipByState;
    /// <summary>
    /// -1 means no clip is playing; in that case Update only releases a play-once lock.
    /// </summary>
    int m_currentIndex;
    float m_elapsed;
    /// <summary>
    /// Seconds each frame stays on screen, 1 / FramePerSecond.
    /// </summary>
    float m_targetTime;
    bool m_isLocked;
    string m_currentState;

    bool m_isLockedForOnce;

    AniSet m_aniset;

    Emitter<string> m_stateEmitter = new Emitter<string>("");
    public IEmittable<string> StateEmitter => m_stateEmitter;

    Emitter<EntityHeading> m_headingEmitter = new Emitter<EntityHeading>(EntityHeading.Right);
    public IEmittable<EntityHeading> HeadingEmitter => m_headingEmitter;

    void Awake()
    {
        // Starting at -1 keeps Update idle until the first ChangeState.
        m_currentIndex = -1;
    }

    public void SetAni(AniSet pAniset)
    {
        m_aniset = pAniset;
        if (m_spriteRenderer == null)
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }
        m_aniClipByState = new Dictionary<string, AniClip>();
        foreach (var clip in m_aniset.Clips)
        {
            // A duplicate StateName makes Dictionary.Add throw.
            m_aniClipByState.Add(clip.StateName, clip);
        }
        // An empty clip list makes First throw. The clip is picked but not started, because the
        // index is left as it was until ChangeState.
        m_nowClip = m_aniClipByState.Values.First();
    }

    public void ChangeState(string pName)
    {
        // Asking for the playing state again keeps the current frame instead of restarting. After
        // a one-shot clip ends its name is still stored, so asking for that same state is ignored
        // too.
        if (m_currentState == pName)
        {
            return;
        }
        if (m_isLocked)
        {
            return;
        }
        AniClip target = null;
        if (!m_aniClipByState.TryGetValue(pName, out target))
        {
            Debug.LogError($"ANIMATOR :: {transform.name} animator does not have {pName} state");
            return;
        }
        m_currentState = pName;
        m_stateEmitter.SetValue(pName);
        m_nowClip = target;
        // For example, 12 FPS gives about 0.083 s per frame; a FramePerSecond of 0 gives infinity,
        // so the first frame would stay on screen.
        m_targetTime = 1.0f / m_nowClip.FramePerSecond;
        m_elapsed = 0.0f;
        m_currentIndex = 0;
        m_spriteRenderer.sprite = m_nowClip.Sprites[0];
    }

    public void LockState(string pName)
    {
        if (m_isLocked)
        {
            return;
        }
        // ChangeState runs before the flag is set, because it rejects every request once locked.
        // If pName is already playing, the lock still applies but the clip does not restart.
        ChangeState(pName);
        m_isLocked = true;
    }

    public void ForceLock(string pName)
    {
        // Any lock is cleared so the change goes through, and then the lock is set again.
        m_isLocked = false;
        ChangeState(pName);
        m_isLocked = true;
    }
    
    public void PlayOnceLocked(string pName)
    {
        if (m_isLocked)
        {
            // Dropping the existing lock lets the one-shot clip replace whatever was locked.
            UnlockState();
        }
        LockState(pName);
        m_isLockedForOnce = true;
    }

    public void PlayOnceIfNotLocked(string pName)
    {
        if (m_isLocked)
        {
            return;
        }
        LockState(pName);
        m_isLockedForOnce = true;
    }

    public virtual void SetHeading(EntityHeading pHeading)
    {
        // The early return means the emitter fires only on a real change of heading.
        if (m_heading == pHeading)
        {
            return;
        }
        m_heading = pHeading;
        // Sprites face left as drawn: Left leaves them unflipped, and every other heading mirrors
        // them.
        if (m_heading == EntityHeading.Left)
        {
            m_spriteRenderer.flipX = false;
        }
        else
        {
            m_spriteRenderer.flipX = true;
        }
        m_headingEmitter.SetValue(m_heading);
    }

    public void UnlockState()
    {
        m_isLocked = false;
    }

    void Update()
    {
        if (m_currentIndex == -1)
        {
            // Released state ( Null Animation), Exception Case
            if (m_isLockedForOnce)
            {
                UnlockState();
                m_isLockedForOnce = false;
            }
            return;
        }
        m_elapsed += GameTime.DeltaTime;
        // Frames advance at most one per Update, and the time left over past the period is dropped
        // when m_elapsed resets to zero.
        if (m_elapsed > m_targetTime)
        {
            m_elapsed = 0.0f;
            m_currentIndex++;
            // Past the last frame, a looping clip wraps to frame 0, while a one-shot clip stops
            // with its last sprite still shown.
            if (m_currentIndex == m_nowClip.Sprites.Length)
            {
                m_currentIndex = 0;
                if (!m_nowClip.Loop)
                {
                    if (m_isLockedForOnce)
                    {
                        // Releasing the lock taken by PlayOnceLocked or PlayOnceIfNotLocked lets
                        // later ChangeState calls work again.
                        UnlockState();
                        m_isLockedForOnce = false;
                    }
                    m_currentIndex = -1; // Exception case
                    return;
                }
            }
            m_spriteRenderer.sprite = m_nowClip.Sprites[m_currentIndex];
        }
    }
}
