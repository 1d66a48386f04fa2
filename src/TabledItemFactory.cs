/*
 * Builds item data and stat-bearing item decorators from the item table row keyed by the item ID
 * as a string. GetItemDecorator calls GetItem, so the row is looked up twice for one decorator.
 */
using Mitatix.GameApp;

using Automation.DataTable;

public class TabledItemFactory : IItemFactory
{
    private DataTable<Item_TableRow> m_itemTable;

    public TabledItemFactory()
    {
        m_itemTable = DataTableLoader.GetTable<Item_TableRow>();
    }

    public ItemData GetItem(int pID)
    {
        Item_TableRow row = m_itemTable[pID.ToString()];
        // A Type of 10 sets the boolean argument; MaxStack is cast to int.
        return new ItemData(pID, 
            row.InstallPlayer,
            row.Name, row.Example,
            row.Type == 10, 
            (int)row.MaxStack);
    }

    public ItemDecorator GetItemDecorator(int pID)
    {
        Item_TableRow row = m_itemTable[pID.ToString()];

        // Health is the default, so types 1 and 2 and any type outside 1 to 9 all give a Health
        // stat.
        PlayerStatType type = PlayerStatType.Health;
        switch(row.Type)
        {
            case 1: type = PlayerStatType.Health; break;
            case 2: type = PlayerStatType.Health; break;
            case 3: type = PlayerStatType.Speed; break;
            case 4: type = PlayerStatType.MaxBullet; break;
            case 5: type = PlayerStatType.Damage; break;
            case 6: type = PlayerStatType.CriticalOdd; break;
            case 7: type = PlayerStatType.CriticalDamage; break;
            case 8: type = PlayerStatType.Penetrate; break;
            case 9: type = PlayerStatType.FireSpeed; break;
        }

        PlayerStatDecorator statDecorator = new PlayerStatDecorator(type, row.Type_value);
        return new ItemDecorator(GetItem(pID), statDecorator);
    }
}
