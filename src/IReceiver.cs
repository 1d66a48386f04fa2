using UnityEngine;

/// <summary>
/// 이벤트 수진기, T형식의 이벤트 메시지를 수신하는 함수. IPropVisitor 구현 정도에 쓰일 수 있다.
/// </summary>
public interface IReceiver<T>
{
    /// <summary>
    /// IEmittable로 부터 메시지를 수신
    /// </summary>
	void OnReceive(T message);
}
