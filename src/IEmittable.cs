using System;
using UnityEngine;

/// <summary>
/// 이벤트 방출기, T형식의 메시지를 방출
/// </summary>
public interface IEmittable<T>
{
	/// <summary>
	/// 메시지 구독 요청, IDisposable 반환값을 Dispose() 할 경우 구독 해제
	/// 즉, 구독을 해제하고 싶다면 IDisposable.Dispose()
	/// </summary>
	IDisposable Subscribe(IReceiver<T> pReceiver);

	/// <summary>
	/// 마지막 메시지
	/// </summary>
	T LastValue { get; }
}
