/*
 * Serves inspector-set numbers to the death presenter on the same object, binding itself in Awake;
 * continue and exit only write a log line.
 */
using UnityEngine;

public class DeathTestModel : MonoBehaviour, IDeathModel
{
    [SerializeField] private int m_days;
    [SerializeField] private int m_incomes;
    [SerializeField] private int m_outcomes;
    [SerializeField] private int m_money;

    private void Awake()
    {
        // Throws NullReferenceException when no component on this object implements
        // IDeathPresenter.
        GetComponent<IDeathPresenter>().BindModel(this);   
    }

    public int GetDays()
    {
        return m_days;
    }

    public int GetIncomes()
    {
        return m_incomes;
    }

    public int GetOutcomes()
    {
        return m_outcomes;
    }

    public void OnContinue()
    {
        Debug.Log("Continue");
    }

    public void OnExit()
    {
        Debug.Log("Exit");
    }

    public int GetFinalMoney()
    {
        return m_money;
    }
}
