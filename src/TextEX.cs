/*
 * Applies named size, theme and font rules to a sibling Text component and keeps the last rule of
 * each kind in serialized fields. The Text component and the shared TextRules asset are both
 * looked up on first use and then cached. The asset must therefore be named TextRules and sit at
 * the root of a Resources folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextEX : MonoBehaviour
{
    [SerializeField]
    [ReadOnly(false)]
    private TextSizeRule m_currentSizeRule;

    [SerializeField]
    [ReadOnly(false)]
    private TextThemeRule m_currentThemeRule;

    [SerializeField]
    [ReadOnly(false)]
    private TextFontRule m_currentFontRule;

    private Text m_text;
    public Text TextComponent
    {
        get
        {
            if (m_text == null)
            {
                m_text = GetComponent<Text>();
            }
            return m_text;
        }
    }
    public string Text
    {
        get { return TextComponent.text; }
        set { TextComponent.text = value; }
    }

    public void ApplyRule(TextSizeRule pRule)
    {
        m_currentSizeRule = pRule;
        TextComponent.fontSize = pRule.Size;
    }

    public void ApplyRule(TextThemeRule pRule)
    {
        m_currentThemeRule = pRule;
        TextComponent.color = pRule.FontColor;
        // Bold is all or nothing: a false IsBold sets the style to Normal, which also clears
        // italic.
        TextComponent.fontStyle = pRule.IsBold ? FontStyle.Bold : FontStyle.Normal;
    }

    public void ApplyRule(TextFontRule pRule)
    {
        m_currentFontRule = pRule;
        TextComponent.font = pRule.Font;
    }

    private static TextRules m_textRules;
    public static TextRules Rules
    {
        get
        {
            // If the asset cannot be loaded, this stays null and the load is tried again on the
            // next access.
            if (m_textRules == null)
            {
                m_textRules = Resources.Load<TextRules>("TextRules");
            }
            return m_textRules;
        }
    }
}

/// <summary>
/// Plain serializable data rows that TextRules lists and ApplyRule reads.
/// </summary>
[Serializable]
public class TextSizeRule
{
    public string Name;
    public int Size;
}

[Serializable]
public class TextThemeRule
{
    public string Name;
    public Color FontColor;
    public bool IsBold;
}

[Serializable]
public class TextFontRule
{
    public string Name;
    public Font Font;
}

[CreateAssetMenu(fileName = "TextRules", menuName = "TextRules", order = 0)]
public class TextRules : ScriptableObject
{
    public List<TextSizeRule> SizeRules;
    public List<TextThemeRule> ThemeRules;
    public List<TextFontRule> FontRules;

    /// <summary>
    /// Seeds one default size of 14 and one white, non-bold theme; the font list starts empty.
    /// </summary>
    public TextRules()
    {
        SizeRules = new List<TextSizeRule>();
        ThemeRules = new List<TextThemeRule>();
        FontRules = new List<TextFontRule>();

        SizeRules.Add(new TextSizeRule() { Name = "DefaultSize", Size = 14 });
        ThemeRules.Add(new TextThemeRule() { Name = "DefaultTheme", FontColor = Color.white, IsBold = false });
    }
}
