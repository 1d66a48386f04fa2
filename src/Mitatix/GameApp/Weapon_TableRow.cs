/*
 * Row of Resources/DataTable/Weapon_TableRow; Newtonsoft deserializes the table as a JSON array
 * and fills each property from the key matching its name. Keys absent from a row leave the
 * property at its default, and a row's ID must be unique within the table.
 */
using Automation.DataTable;

namespace Mitatix.GameApp
{
    public class Weapon_TableRow : IDataTableRow
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public int Explain { get; set; }
        public float Attack { get; set; }
        public float CritRate { get; set; }
        public float CritDMG { get; set; }
        public float FireBulletNum { get; set; }
        public float Weapon_UseBullet { get; set; }
        public float LinkedBulletFireSpeed { get; set; }
        public float BulletAngle { get; set; }
        public float Bulltet_Speed { get; set; }
        public float FireSpeed { get; set; }
        public bool SingleLoader { get; set; }
        public float BulletPenetration { get; set; }
        public float Magazine { get; set; }
        public float Reloading { get; set; }
    }
}
