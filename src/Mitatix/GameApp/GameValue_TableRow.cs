/*
 * Row that TabledGameValueLoader finds by GameValue name and takes Value from.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class GameValue_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public float Value { get; set; }
    }
}
