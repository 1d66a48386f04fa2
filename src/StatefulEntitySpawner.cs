/*
 * Instantiates an entity prefab from Resources under Prefabs/Entity/, places it and sets its
 * health. Spawn then builds its state machine from the model and starts it at the model's initial
 * state.
 */
using UnityEngine;

public class StatefulEntitySpawner
{
    public static StatefulEntity CreateEntity(string pPath, Vector3 pPosition, float pHealth)
    {
        var monster = GameObject.Instantiate(Resources.Load<StatefulEntity>("Prefabs/Entity/" + pPath));
        monster.transform.position = pPosition;
        monster.Entity.Init(pHealth);
        return monster;
    }
    // System Spawn
    // General purposes
    public static StatefulEntity Spawn(MonsterSpawnModel pModel)
    {
        var monster = CreateEntity(pModel.prefabPath, pModel.position, pModel.health);
        // machineCtor receives the entity after it has been placed and its health initialized.
        monster.InitState(pModel.machineCtor(monster), pModel.initState);
        return monster;
    }
}
