/*
 * Shows or hides the loading screen by toggling the CanvasGroup on the same GameObject.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour, ILoadingScreen
{
    private CanvasGroup m_canvasGroup;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void HideLoading()
    {
        m_canvasGroup.Hide();
    }

    public void ShowLoading()
    {
        m_canvasGroup.Show();
    }
}
