/*
 * Returns localized text for a numeric ID from the text table. The column is chosen by the current
 * locale, which starts as KR and can be changed through SetLocale.
 */
using UnityEngine;

using Mitatix.GameApp;

using Automation.DataTable;

public class TabledGameTextLoader : IGameTextLoader
{
    static readonly string KRLocale = "KR";
    static readonly string ENLocale = "EN";

    DataTable<Text_TableRow> m_textTable;

    string m_locale;

    public string GetLocale()=> m_locale;

    public TabledGameTextLoader()
    {
        m_textTable = Automation.DataTable.DataTableLoader.GetTable<Text_TableRow>();
        m_locale = KRLocale;
    }

    public string Load(int pID)
    {
        if (m_locale == KRLocale)
        {
            // Only KR text has its <br> markers turned into newlines.
            return m_textTable[pID.ToString()].KR.Replace("<br>", "\n");
        }
        else if (m_locale == ENLocale)
        {
            return m_textTable[pID.ToString()].EN;
        }
        else
        {
            // Any other locale logs an error and yields the ID as the text.
            Debug.LogError($"[{pID}] is not contained in text table");
            return pID.ToString();
        }
    }

    public void SetLocale(string locale)
    {
        m_locale = locale;
    }
}
