/*
 * Drives a full-screen fade by changing only the alpha of one image, and while fully shown also
 * blocks clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffect : MonoBehaviour, IScreenEffect
{
    [SerializeField] private Image m_fadeImage;

    public void EndFading()
    {
        var color = m_fadeImage.color;
        color.a = 0f;
        m_fadeImage.color = color;

        // Lets clicks pass through once the fade is cleared.
        m_fadeImage.raycastTarget = false;
    }

    public void SetFadingAmount(float pAmount)
    {
        var color = m_fadeImage.color;
        // Changes only alpha; whether clicks are blocked stays as the last EndFading or ShowFading
        // left it.
        color.a = pAmount;
        m_fadeImage.color = color;
    }

    public void ShowFading()
    {
        var color = m_fadeImage.color;
        color.a= 1f;
        m_fadeImage.color = color;
        
        // An opaque fade also catches raycasts so the UI beneath cannot be clicked.
        m_fadeImage.raycastTarget = true;
    }
}
