/// <summary>
/// Disposable HUD controller, set up through Init with a HUD model.
/// </summary>
public interface IGameHudController : System.IDisposable
{
    void Init(IGameHudModel pModel);
}
