/// <summary>
/// 로그 출력기
/// </summary>
public interface ILogger
{
	/// <summary>
	/// The name suggests Init is meant to be called before the other log methods.
	/// </summary>
	void Init();
	void Game(object pObject);
	void Event(object pObject);
	void System(object pObject);
	void Error(object pObject);
}
