/// <summary>
/// Death-screen view that displays days, outcomes, incomes and final money, and can be shown or
/// hidden.
/// </summary>
public interface IDeathView
{
    void BindDays(int pDays);
    void BindOutcomes(int pOutcomes);
    void BindIncomes(int pIncomes);
    void BindFinalMoney(int pFinalMoney);
    void Show();
    void Hide();
}
