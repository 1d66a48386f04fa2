/// <summary>
/// Day-result screen presenter: binds a model and a view, shows, hides, and handles the back
/// button.
/// </summary>
public interface IDayResultPresenter
{
	void Show();
	void Hide();
	void Bind(DayResultModel pModel);
	void BindView(IDayResultView pView);
	void OnBackButton();
}
