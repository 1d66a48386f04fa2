using System;
using UnityEngine;

/// <summary>
/// 값의 재사용을 위한 인자를 제공해주는 제공자
/// </summary>
public interface IPoolable
{
    /// <summary>
    /// 재사용 요청 함수, 재사용 액션을 할당
    /// </summary>
    void SetRelease(Action pRelease);
}
