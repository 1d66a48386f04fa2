using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Frame-by-frame sprite player for a UI Image driven by GameTime.DeltaTime. While a state is
/// locked, ChangeState calls are ignored until it is unlocked.
/// </summary>
public class UIAniPlayer : MonoBehaviour
{
    [SerializeField] private AniSet m_aniset;
    [SerializeField] private string m_state;
    [SerializeField] private bool m_forceLoop;

    private Image m_image;

    private AniClip m_nowClip;
    private Dictionary<string, AniClip> m_aniClipByState;

    private int m_currentIndex;
    private float m_elapsed;
    private float m_targetTime;

    private bool m_isLocked;

    private string m_currentState;

    private bool m_isLockedForOnce;

    public IEmittable<string> StateEmitter { get { return this.m_stateEmitter; } }
    private Emitter<string> m_stateEmitter = new Emitter<string>("");

    public IEmittable<EntityHeading> HeadingEmitter { get { return this.m_headingEmitter; } }
    private Emitter<EntityHeading> m_headingEmitter = new Emitter<EntityHeading>(EntityHeading.Right);

    private void Awake()
    {
        // -1 means "not playing"; Update stays idle until ChangeState sets the index to 0.
        this.m_currentIndex = -1;
        this.SetAni(this.m_aniset);
        this.ChangeState(this.m_state);
    }

    /// <summary>
    /// Set animation at the run time.
    /// </summary>
    public void SetAni(AniSet pAniset)
    {
        this.m_aniset = pAniset;

        if (this.m_image == null)
            this.m_image = this.GetComponent<Image>();

        this.m_aniClipByState = new Dictionary<string, AniClip>();
        foreach (var item in this.m_aniset.Clips)
        {
            // Add throws on duplicate StateName, so every clip in a set must have a unique state
            // name.
            this.m_aniClipByState.Add(item.StateName, item);
        }

        // First() throws when the set has no clips. The clip that was playing belonged to the old
        // set, so playback stops until the next ChangeState, which may name the same state again.
        this.m_nowClip = this.m_aniClipByState.Values.First();
        this.m_currentIndex = -1;
        this.m_currentState = null;
    }

    /// <summary>
    /// Change state to target Name. If pName doesn't exist, an error is logged and the state stays.
    /// 
    /// exit current state.
    /// detect target state.
    /// enter target state.
    /// </summary>
    public void ChangeState(string pName)
    {
        // Calling again with the current state does not restart the clip; use ForceLock or another
        // state to replay it.
        if (this.m_currentState == pName)
            return;

        if (this.m_isLocked)
            return;

        AniClip clip;
        if (!this.m_aniClipByState.TryGetValue(pName, out clip))
        {
            Debug.LogError("ANIMATOR :: " + this.transform.name + " animator does not have " + pName + " state");
            return;
        }

        this.m_currentState = pName;
        this.m_stateEmitter.SetValue(pName);
        this.m_nowClip = clip;

        // Time per frame; for example 12 fps gives about 0.083 s. A clip with 0 fps gives
        // infinity, so the first frame never advances.
        this.m_targetTime = 1.0f / this.m_nowClip.FramePerSecond;
        this.m_elapsed = 0.0f;
        this.m_currentIndex = 0;

        this.m_image.sprite = this.m_nowClip.Sprites[0];
    }

    /// <summary>
    /// Lock state until you unlock it
    /// </summary>
    public void LockState(string pName)
    {
        if (this.m_isLocked)
            return;

        this.ChangeState(pName);
        this.m_isLocked = true;
    }

    /// <summary>
    /// ForceLock animation currently playing.
    /// </summary>
    public void ForceLock(string pName)
    {
        // Clears the lock first so ChangeState is not rejected, then locks again on the new state.
        this.m_isLocked = false;
        this.ChangeState(pName);
        this.m_isLocked = true;
    }

    /// <summary>
    /// Play once and unlock it.
    /// </summary>
    public void PlayOnceLocked(string pName)
    {
        // Drops any existing lock so the one-shot always takes over, unlike PlayOnceIfNotLocked.
        if (this.m_isLocked)
            this.UnlockState();

        this.LockState(pName);
        this.m_isLockedForOnce = true;
    }

    /// <summary>
    /// If is not locked - Play once and unlock it.
    /// </summary>
    public void PlayOnceIfNotLocked(string pName)
    {
        if (this.m_isLocked)
            return;

        this.LockState(pName);
        this.m_isLockedForOnce = true;
    }

    /// <summary>
    /// Unlock state
    /// </summary>
    public void UnlockState()
    {
        this.m_isLocked = false;
    }

    private void Update()
    {
        // A one-shot whose state was already current never restarts, so the index stays -1;
        // releasing the lock here stops it from being stuck locked.
        if (this.m_currentIndex == -1)
        {
            if(this.m_isLockedForOnce)
            {
                this.UnlockState();
                this.m_isLockedForOnce = false;
            }
            return;
        }

        this.m_elapsed += GameTime.DeltaTime;
        // The surplus time is dropped rather than carried over, so playback runs slightly slower
        // than FramePerSecond on uneven frames.
        if (this.m_elapsed > this.m_targetTime)
        {
            this.m_elapsed = 0.0f;
            this.m_currentIndex++;

            if (this.m_currentIndex == this.m_nowClip.Sprites.Length)
            {
                this.m_currentIndex = 0;

                // A non-looping clip stays on its last sprite, because this return skips assigning
                // frame 0.
                if (!this.m_nowClip.Loop && !this.m_forceLoop)
                {
                    if(this.m_isLockedForOnce)
                    {
                        this.UnlockState();
                        this.m_isLockedForOnce = false;
                    }

                    this.m_currentIndex = -1;
                    return;
                }
            }

            this.m_image.sprite = this.m_nowClip.Sprites[this.m_currentIndex];
        }
    }
}
