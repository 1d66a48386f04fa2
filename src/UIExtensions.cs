/*
 * Shows and hides Images and CanvasGroups by setting color or alpha, together with the
 * CanvasGroup's interaction and raycast flags.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Extension methods for UI elements.
/// </summary>
public static class UIExtensions
{
    public static void Show(this Image image)
    {
        // Full white replaces any tint and restores full alpha.
        image.color = Color.white;
    }

    public static void Hide(this Image image)
    {
        image.color = Color.clear;
        // The sprite is cleared too, so a later Show leaves a plain white image until a sprite is
        // set again.
        image.sprite = null;
    }

    public static void SetAlpha(this Image image, float pAlpha)
    {
        var imgColor = image.color;
        imgColor.a = pAlpha;
        image.color = imgColor;
    }
    
    public static void Show(this CanvasGroup canvasGroup, float pTransitionDuration = 1)
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public static void Hide(this CanvasGroup canvasGroup, float pTransitionDuration = 1)
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
    
    public static bool IsActive(this CanvasGroup canvasGroup)
    {
        // The comparison is exact, so a partly faded group, such as alpha 0.99, counts as
        // inactive.
        return canvasGroup.alpha == 1;
    }
}
