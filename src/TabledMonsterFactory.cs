/*
 * Reads monster spawn groups and monster stats from two tables. LoadRandomMonsterSpawnData picks a
 * spawn row by position and then loads it again through LoadMonsterSpawnData by its ID.
 */
using UnityEngine;

using Mitatix.GameApp;

using GenericCol = System.Collections.Generic;

using Automation.DataTable;

public class TabledMonsterFactory : IMonsterFactory
{
    private DataTable<MonsterSpawn_TableRow> m_monsterSpawnTable;
    private DataTable<Monster_TableRow> m_monsterTable;

    public TabledMonsterFactory()
    {
        m_monsterSpawnTable = DataTableLoader.GetTable<MonsterSpawn_TableRow>();
        m_monsterTable = DataTableLoader.GetTable<Monster_TableRow>();
    }

    public MonsterSpawnData LoadRandomMonsterSpawnData()
    {
        // make random parameter
        int index = UnityEngine.Random.Range(0, m_monsterSpawnTable.Count);
        // The index is a position, not a key, so the row's string ID is parsed back to an int for
        // the keyed lookup. A non-numeric ID makes int.Parse throw.
        var row = m_monsterSpawnTable.ElementAt(index);
        return LoadMonsterSpawnData(int.Parse(row.ID)); // data
    }

    public MonsterSpawnData LoadMonsterSpawnData(int pID)
    {
        // load
        MonsterSpawn_TableRow row = m_monsterSpawnTable[pID.ToString()];

        // parsing
        System.Span<(int, int)> monsters = stackalloc (int, int)[]
        {
            ((int)row.SpawnMonID1, (int)row.Value1),
            ((int)row.SpawnMonID2, (int)row.Value2),
            ((int)row.SpawnMonID3, (int)row.Value3),
            ((int)row.SpawnMonID4, (int)row.Value4),
        };

        // The four ID and value pairs are built on the stack and copied into a heap array by
        // ToArray, in slot order 1 to 4.
        return new MonsterSpawnData(monsters.ToArray());
    }

    public MonsterStat LoadMonsterStat(int pID)
    {
        var row = m_monsterTable[pID.ToString()];
        return new MonsterStat(
            pHP: row.HP, // hp
            pType: (int)row.Type, // type
            pAttack: row.Attack, // attack
            pSpeed: row.Speed, // speed
            pDamageReduction: row.DamageReduction, // damage reduction
            pCooldown: (float)row.Cooldown // cool down
        );
    }
}
