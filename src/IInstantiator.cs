using UnityEngine;

/// <summary>
/// 유니티 오브젝트 생성 보조 인터페이스
/// </summary>
public interface IInstantiator
{
    /// <summary>
    /// Placement in world space uses the position, with the new object placed under the given
    /// parent.
    /// </summary>
    GameObject Instantiate(GameObject pGameObject, Vector3 pPosition, Transform pParent);
}
