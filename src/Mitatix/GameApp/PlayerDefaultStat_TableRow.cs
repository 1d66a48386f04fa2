/*
 * Row of Resources/DataTable/PlayerDefaultStat_TableRow; the property names are the JSON keys, so
 * a renamed property keeps its default value when the table is read.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class PlayerDefaultStat_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public float DefaultPlayer_HP { get; set; }
        public float DefaultPlayer_Speed { get; set; }
        public float DefaultPlayer_Atack { get; set; }
        public float DefaultPlayer_CritRate { get; set; }
        public float Default_CritDMG { get; set; }
        public int Default_Weapon { get; set; }
    }
}
