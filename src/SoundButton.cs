/*
 * Plays the configured sound locally each time the Button on the same GameObject is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{
    [SerializeField] private string m_soundName;
    private Button m_button;

    void Awake()
    {
        m_button = GetComponent<Button>();
        m_button.onClick.AddListener(OnButton);
    }

    private void OnButton()
    {
        SoundSystem.PlaySoundLocal(m_soundName);
    }
}
