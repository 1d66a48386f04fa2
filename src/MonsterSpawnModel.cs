using System;
using UnityEngine;

public struct MonsterSpawnModel
{
    /// <summary>
    /// Resources 객체 이름
    /// </summary>
    public string prefabPath;
    
    /// <summary>
    /// 생성될 위치
    /// </summary>
    public Vector3 position;
    
    /// <summary>
    /// 생성된 이후 체력
    /// </summary>
    public float health;
    
    /// <summary>
    /// 생성된 이후 상태
    /// </summary>
    public int initState;

    /// <summary>
    /// 해당 객체에 어떤 상태 머신을 부착시킬 것인지 결정
    /// </summary>
    public Func<StatefulEntity, StateMachine> machineCtor;
}
