/// <summary>
/// Death-screen data (days, incomes, outcomes and final money), plus continue and exit actions.
/// </summary>
public interface IDeathModel
{
	int GetDays();
	int GetIncomes();
	int GetOutcomes();
	int GetFinalMoney();
	void OnContinue();
	void OnExit();
}
