/*
 * Shows or hides this sprite by setting its colour to white or to fully transparent, and emits the
 * new visibility to subscribers. It starts hidden, and LightCaster calls Show and Hide every
 * frame.
 */
using UnityEngine;

public class LightVisible : MonoBehaviour
{
    private SpriteRenderer m_spriteRenderer;

    private Emitter<bool> m_showEmitter;
    public IEmittable<bool> ShowEmitter => m_showEmitter;

    private void Awake()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_showEmitter = new Emitter<bool>(false);
        Hide();
    }

    public void Show()
    {
        m_spriteRenderer.color = Color.white;
        m_showEmitter.SetValue(true);
    }
    public void Hide()
    {
        m_spriteRenderer.color = Color.clear;
        m_showEmitter.SetValue(false);
    }
}
