/// <summary>
/// Loading screen that can be shown and hidden on request.
/// </summary>
public interface ILoadingScreen
{
    void ShowLoading();
    void HideLoading();
}
