/*
 * Presents the death screen: Show copies the model's four numbers into the view and then shows it,
 * and each button tells the model first and then hides the view.
 */
using UnityEngine;

public class DeathPresenter : MonoBehaviour, IDeathPresenter
{
    private IDeathModel m_model;
    private IDeathView m_view;

    public void BindModel(IDeathModel pModel)
    {
        m_model = pModel;
    }
    public void BindView(IDeathView pView)
    {
        m_view = pView;
    }

    [InspectorButton("Show")]
    public void Show()
    {
        // The view only stores these values and animates them inside Show, so they must be bound
        // before that call.
        m_view.BindDays(m_model.GetDays());
        m_view.BindOutcomes(m_model.GetOutcomes());
        m_view.BindIncomes(m_model.GetIncomes());
        m_view.BindFinalMoney(m_model.GetFinalMoney());
        m_view.Show();
    }

    [InspectorButton("Hide")]
    public void Hide()
    {
        m_view.Hide();
    }

    public void OnContinueButton()
    {
        m_model.OnContinue();
        m_view.Hide();
    }

    public void OnExitButton()
    {
        m_model.OnExit();
        m_view.Hide();
    }
}
