/*
 * Row of Resources/DataTable/MonsterSpawn_TableRow holding four SpawnMonID and Value pairs,
 * numbered 1 to 4 in their property names.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class MonsterSpawn_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public long SpawnMonID1 { get; set; }
        public long Value1 { get; set; }
        public long SpawnMonID2 { get; set; }
        public long Value2 { get; set; }
        public long SpawnMonID3 { get; set; }
        public long Value3 { get; set; }
        public long SpawnMonID4 { get; set; }
        public long Value4 { get; set; }
    }
}
