/*
 * Row deserialized from the JSON array in Resources/DataTable/Mission_TableRow; the asset must
 * carry this class's name, because DataTableLoader builds its path from typeof(TRow).Name.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class Mission_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public long Title { get; set; }
        public long Mobile_Title { get; set; }
        public long Text { get; set; }
        public long Mobile_Text { get; set; }
        public int Reward_Value { get; set; }
        public long MissionPoint { get; set; }
        public long Monster_Spawn { get; set; }
        public int SpawnPoint { get; set; }
        public int Reward_Type { get; set; }
        public string Client { get; set; }
    }
}
