/*
 * Row of Resources/DataTable/Item_TableRow; its ID must be unique in the table, because DataTable
 * throws on a duplicate ID while indexing.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class Item_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public bool InstallPlayer { get; set; }
        public int Name { get; set; }
        public int Example { get; set; }
        public int Type { get; set; }
        public long MaxStack { get; set; }
        public float Type_value { get; set; }
    }
}
