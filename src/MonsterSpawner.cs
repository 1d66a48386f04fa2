/*
 * Spawn points, each with an id, that create networked monsters around themselves. Spawn goes
 * through every (type, count) pair and creates that many room objects from Prefabs/Monster/{type},
 * each at a random point within m_spawnRange. It binds each new monster to the given spawner id.
 * Static helpers find a spawner in the scene by id, create one from its prefab, or collect every
 * spawner whose id is above 100.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class MonsterSpawner : MonoBehaviour
{
    [SerializeField] float m_spawnRange;

    int m_id;

    public int ID => m_id;

    public void Bind(int pID)
    {
        m_id = pID;
    }

    public void Spawn(MonsterSpawnData pData, int pSpawnBy)
    {
        foreach (var type in pData.MonsterSpawnList)
        {
            for (int i = 0; i < type.Item2; ++i)
            {
                // Room objects belong to the room, not to the client that created them.
                var monster = PhotonNetwork.InstantiateRoomObject($"Prefabs/Monster/{type.Item1}",
                    transform.position + (Vector3)Random.insideUnitCircle * m_spawnRange,
                    Quaternion.identity).GetComponent<Monster>();

                monster.Bind(pSpawnBy);
            }
        }
    }

    public static MonsterSpawner FindMonsterSpawner(int pID)
    {
        // Returns null when no spawner has the id; it scans the scene on every call.
        return GameObject.FindObjectsOfType<MonsterSpawner>().Where(spawner => spawner.ID == pID).FirstOrDefault();
    }

    public static MonsterSpawner SpawnMonsterSpawner(int pID, Vector3 pPosition)
    {
        var spawner = PrefabUtility.Instantiate<MonsterSpawner>(PrefabPath.MonsterSpawner);
        spawner.Bind(pID);
        spawner.transform.position = pPosition;

        return spawner;
    }

    public static List<MonsterSpawner> GetDailyMonsterSpawners()
    {
        // Only ids above 100 count as daily spawners; 100 itself is left out.
        return GameObject.FindObjectsOfType<MonsterSpawner>().Where(spawner => spawner.ID > 100).ToList();
    }
}
