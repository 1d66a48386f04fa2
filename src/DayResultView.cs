/*
 * Links itself to the presenter on the same object in Awake and wires the back button to it.
 * BindTransactions hides every row, then starts a coroutine that reveals one row per transaction
 * every 0.4 s while tweening the account text from the running balance to the next. Hide stops
 * that coroutine.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DayResultView : MonoBehaviour, IDayResultView
{
    [SerializeField] private Text m_dateText;
    [SerializeField] private Text m_accountText;
    [SerializeField] private Button m_backButton;
    [SerializeField] private TransactionDisplay[] m_transactionDisplays;

    private CanvasGroup m_canvasGroup;
    private IDayResultPresenter m_dayResultPresenter;
    private Coroutine m_showRoutine;

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_dayResultPresenter = GetComponent<IDayResultPresenter>();
        m_dayResultPresenter.BindView(this);
        m_backButton.onClick.AddListener(m_dayResultPresenter.OnBackButton);
    }

    public void BindDate(int pDate)
    {
        // Example: date 3 shows as "D+3".
        m_dateText.text = string.Format("D+{0}", pDate);
    }

    public void BindTransactions(int pAccount, IEnumerable<Transaction> pTransactions)
    {
        foreach(var displayer in m_transactionDisplays)
        {
            displayer.Hide();
        }

        m_showRoutine = StartCoroutine(ShowRoutine(pAccount, pTransactions));
    }

    private IEnumerator ShowRoutine(int pAccount, IEnumerable<Transaction> pTransactions)
    {
        int index = 0;
        var currentAccount = pAccount;
        foreach (var transaction in pTransactions)
        {
            // There must be at least as many display rows as transactions; one more transaction
            // indexes past the array and throws IndexOutOfRangeException.
            m_transactionDisplays[index].Show();
            m_transactionDisplays[index].Bind(transaction);
            index++;

            // Example: balance 100 and amount -30 tween the text from 100 to 70 over 0.2 s, and
            // the next transaction starts from 70.
            int initialAccount = currentAccount;
            var nextAccount = currentAccount + transaction.Amount;
            currentAccount = nextAccount;
            // initialAccount is a fresh local in each iteration, so each tween counts and shows
            // its own value.
            DOTween.To(() => initialAccount, (int a) => initialAccount = a, nextAccount, 0.2f).OnUpdate(()=> BindAccount(initialAccount));
            yield return new WaitForSeconds(0.4f);
        }
    }

    public void Hide()
    {
        m_canvasGroup.Hide(1);
        if(m_showRoutine != null)
        {
            StopCoroutine(m_showRoutine);
        }
    }

    public void Show()
    {
        m_canvasGroup.Show(1);
        SoundSystem.Day_Switch.PlayLocal();
    }

    public void BindAccount(int pAccount)
    {
        m_accountText.text = pAccount.ToString();
    }
}
