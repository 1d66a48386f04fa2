/*
 * Row of Resources/DataTable/Monster_TableRow; a missing table asset makes DataTableLoader throw
 * FileNotFoundException before any row is read.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class Monster_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public int HP { get; set; }
        public long Type { get; set; }
        public int Attack { get; set; }
        public float Speed { get; set; }
        public float DamageReduction { get; set; }
        public double Cooldown { get; set; }
    }
}
