/// <summary>
/// Death-screen presenter, bound to a view and a model, that forwards the continue and exit
/// buttons.
/// </summary>
public interface IDeathPresenter
{
	void BindView(IDeathView pView);
	void BindModel(IDeathModel pModel);
	void OnContinueButton();
	void OnExitButton();
	void Show();
	void Hide();
}
