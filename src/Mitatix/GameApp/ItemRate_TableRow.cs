/*
 * Row of the JSON table Resources/DataTable/ItemRate_TableRow; Newtonsoft fills each property from
 * the key of that name.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class ItemRate_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public int Box_ID { get; set; }
        public int Item { get; set; }
        public int Item_Acount { get; set; }
        public int Get_Rate { get; set; }
    }
}
