/*
 * Row of Resources/DataTable/Text_TableRow holding KR and EN strings for one ID.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class Text_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public string KR { get; set; }
        public string EN { get; set; }
    }
}
