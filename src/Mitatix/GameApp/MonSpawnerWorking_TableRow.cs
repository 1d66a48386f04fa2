/*
 * Row of Resources/DataTable/MonSpawnerWorking_TableRow with four spawner numbers; the JSON keys
 * must match these property names.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class MonSpawnerWorking_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public int WorkSpawner_num_1 { get; set; }
        public int WorkSpawner_num_2 { get; set; }
        public int WorkSpawner_num_3 { get; set; }
        public int WorkSpawner_num_4 { get; set; }
    }
}
