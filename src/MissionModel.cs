/// <summary>
/// Tracks one mission's progress as a count against the total number of monsters in its spawn data,
/// and publishes each change through StateEmitter. The emitter starts at 0 of 9999 until Init sums
/// the spawn list counts; for example, entries of 3 and 5 give a required count of 8. Activate
/// spawns those monsters at the mission's spawn point, and AddCount raises progress. IsClearable is
/// true only when the count has reached a nonzero requirement.
/// </summary>
public class MissionModel
{
    public MissionData Data { get; }

    private Emitter<MissionStateData> m_stateEmitter;
    public IEmittable<MissionStateData> StateEmitter => m_stateEmitter;

    private int m_count;
    private int m_requiredCount;

    public MissionModel(MissionData data)
    {
        Data = data;
        m_stateEmitter = new Emitter<MissionStateData>(new MissionStateData(0, 9999));
    }

    public void Init()
    {
        MonsterSpawnData spawnData = DependencyInjection.ServiceProvider.Global.GetService<IMonsterFactory>().LoadMonsterSpawnData(Data.SpawnID);
        int total = 0;
        foreach ((int id, int count) in spawnData.MonsterSpawnList)
        {
            total += count;
        }

        m_requiredCount = total;
        m_stateEmitter.SetValue(new MissionStateData(0, total));
    }

    public void Activate()
    {
        MonsterSpawnData data = DependencyInjection.ServiceProvider.Global.GetService<IMonsterFactory>().LoadMonsterSpawnData(Data.SpawnID);
        MonsterSpawner.FindMonsterSpawner(Data.SpawnPoint).Spawn(data, Data.ID);
    }

    public void AddCount(int pCount)
    {
        m_count += pCount;
        m_stateEmitter.SetValue(new MissionStateData(m_count, m_requiredCount));
    }

    public void OnClear()
    {

    }

    public bool IsClearable()
    {
        if (m_requiredCount == 0)
        {
            return false;
        }

        return m_count >= m_requiredCount;
    }
}
