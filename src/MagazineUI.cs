/*
 * A panel that the exit button closes and that starts hidden once Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagazineUI : MonoBehaviour
{
    [SerializeField] private Button m_exitButton;
    private CanvasGroup m_canvasGroup;

    void Awake()
    {
        m_exitButton.onClick.AddListener(Hide);
        m_canvasGroup = GetComponent<CanvasGroup>();
        Hide();
    }

    public void Show()
    {
        m_canvasGroup.Show();
        // Turning the object off and back on re-runs OnDisable and OnEnable on its components each
        // time it is shown.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        m_canvasGroup.Hide();
    }
}
