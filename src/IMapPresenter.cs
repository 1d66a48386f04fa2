/// <summary>
/// Map presenter with show, hide and toggle; it is bound to a view and a model and relays locate
/// requests.
/// </summary>
public interface IMapPresenter
{
    void Show();
    void Hide();
    void Toggle();
    void BindView(IMapView pView);
    void BindModel(IMapModel pModel);

    void OnShowLocate(int pMissionID);
}
