/// <summary>
/// Each pair holds a prefab name under Prefabs/Monster and a count; MonsterSpawner.Spawn reads
/// them.
/// </summary>
public ref struct MonsterSpawnData
{
    public (int, int)[] MonsterSpawnList { get; }

    public MonsterSpawnData((int, int)[] pMonsterSpawnList)
    {
        MonsterSpawnList = pMonsterSpawnList;
    }
}
