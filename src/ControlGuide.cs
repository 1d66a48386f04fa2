/*
 * Drives a guide panel through the Animator bool "isShowing": Show sets it and calls the
 * CanvasGroup Show extension, and Toggle flips whatever value the animator currently holds.
 */
using UnityEngine;

public class ControlGuide : MonoBehaviour
{
    Animator m_animator;
    private CanvasGroup m_canvasGroup;

    void Awake()
    {
        m_animator = GetComponentInChildren<Animator>();
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Show()
    {
        m_animator.SetBool("isShowing", true);
        m_canvasGroup.Show(1);
    }

    public void Toggle()
    {
        var isShowing = m_animator.GetBool("isShowing");
        m_animator.SetBool("isShowing", !isShowing);
    }

    public void Hide()
    {
        // Only the animation is turned off here; the CanvasGroup stays as Show left it.
        m_animator.SetBool("isShowing", false);
    }
}
