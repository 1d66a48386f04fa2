/*
 * Presents the day result screen; BindView must have run first, which DayResultView does in its
 * Awake, because every other method goes through m_view.
 */
using UnityEngine;

public class DayResultPresenter : MonoBehaviour, IDayResultPresenter
{
    private IDayResultView m_view;

    public void Bind(DayResultModel pModel)
    {
        Show();

        m_view.BindDate(pModel.Date);
        // The account text starts at the opening balance; BindTransactions then counts it forward
        // one transaction at a time.
        m_view.BindAccount(pModel.DayInitialAccount);
        m_view.BindTransactions(pModel.DayInitialAccount, pModel.Transactions);
    }

    public void BindView(IDayResultView pView)
    {
        m_view = pView;
    }

    public void Hide()
    {
        m_view.Hide();
    }

    public void OnBackButton()
    {
        Hide();
    }

    public void Show()
    {
        m_view.Show();
    }
}
