/*
 * One JSON row of Resources/DataTable/Daily_PatternRow, keyed by ID.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class Daily_PatternRow : IDataTableRow
    {
        public string ID { get; set; }
        public int Day { get; set; }
        public int Mission_ID { get; set; }
    }
}
