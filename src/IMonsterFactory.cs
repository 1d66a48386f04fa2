/// <summary>
/// Loads monster spawn data, either at random or by ID, and monster stats by ID.
/// </summary>
public interface IMonsterFactory
{
    MonsterSpawnData LoadRandomMonsterSpawnData();
    MonsterSpawnData LoadMonsterSpawnData(int pID);
    MonsterStat LoadMonsterStat(int pID);
}
