using Mitatix.GameApp;

using Automation.DataTable;

/// <summary>
/// Game values from the GameValue table, one row per GameValue name.
/// </summary>
public class TabledGameValueLoader : IGameValueLoader
{
    DataTable<GameValue_TableRow> m_valueTable;

    public TabledGameValueLoader()
    {
        m_valueTable = DataTableLoader.GetTable<GameValue_TableRow>();
    }

    public float LoadSingle(GameValue pValue)
    {
        return m_valueTable[pValue.ToString()].Value;
    }
}
