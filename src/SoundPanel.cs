/*
 * Ties sliders to volume parameters on an audio mixer. Slider index i stands for SoundType value
 * i, and the mixer parameter must carry that enum value's name, so slider order has to match the
 * enum's order.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SoundPanel : MonoBehaviour
{
    [SerializeField] private Button m_showButton;
    [SerializeField] private Button m_hideButton;

    [SerializeField] private AudioMixer m_mixer;
    [SerializeField] private Slider[] m_sliders;
    [SerializeField] private CanvasGroup m_canvasGroup;

    void Awake()
    {
        for(int i = 0; i < m_sliders.Length; ++i)
        {
            // A per-iteration copy, so each listener keeps its own type instead of the loop's
            // final index.
            SoundType soundType = (SoundType)i;
            m_sliders[i].onValueChanged.AddListener((float value)=> {
                SetVolume(soundType, value);
            });
        }
        m_showButton.onClick.AddListener(Show);
        m_hideButton.onClick.AddListener(Hide);
    }

    public void Show()
    {
        m_canvasGroup.Show();
        for(int i = 0; i < m_sliders.Length;++i)
        {
            SoundType soundType = (SoundType)i;
            // Loads current mixer values into the sliders; setting a slider's value fires
            // onValueChanged, which writes the same value back through SetVolume. A missing
            // parameter leaves its slider untouched.
            if(m_mixer.GetFloat(soundType.ToString(), out float value))
            {
                m_sliders[i].value = value;
            }
        }
    }

    public void Hide()
    {
        m_canvasGroup.Hide();
    }

    public void SetVolume(SoundType pType, float pValue)
    {
        Debug.Log($"Volume {pType} is not {pValue}");
        m_mixer.SetFloat(pType.ToString(), pValue);
    }
}
