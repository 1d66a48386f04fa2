using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Projectile과 Entity가 충돌했을 때 어떠한 이벤트를 발생시킬지 정의하는 전략 패턴 인터페이스
/// </summary>
public interface IOnEntityCollide
{
    /// <summary>
    /// Called only after the exclude check and damage.
    /// </summary>
    void OnCollide(Entity pEntity);
}
