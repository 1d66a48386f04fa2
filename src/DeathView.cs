/*
 * Binds itself and both button handlers to the presenter on the same object in Awake and stores
 * the four numbers the presenter binds. On Show it resets the texts to zeros, shows the panel,
 * plays the death sound and starts a routine that counts each number up from 0 over 0.15 s,
 * starting one every 0.3 s.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DeathView : MonoBehaviour, IDeathView
{
    [SerializeField] private Text m_daysText;
    [SerializeField] private Text m_incomeText;
    [SerializeField] private Text m_outcomeText;
    [SerializeField] private Text m_moneyText;
    [SerializeField] private Button m_continueButton;
    [SerializeField] private Button m_exitButton;


    private int m_days;
    private int m_income;
    private int m_outcome;
    private int m_money;
    private CanvasGroup m_canvasGroup;
    private IDeathPresenter m_deathPresenter;

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_deathPresenter = GetComponent<IDeathPresenter>();
        m_deathPresenter.BindView(this);
        m_continueButton.onClick.AddListener(m_deathPresenter.OnContinueButton);
        m_exitButton.onClick.AddListener(m_deathPresenter.OnExitButton);
    }

    public void Show()
    {
        // The zeros go in before the panel appears, so numbers from an earlier show are not seen
        // while the new count starts.
        m_daysText.text = "000";
        m_incomeText.text = "0000000000";
        m_outcomeText.text = "0000000000";
        m_moneyText.text = "0000000000";
        m_canvasGroup.Show(1);
        StartCoroutine(ShowRoutine());

        SoundSystem.Player_Dead.PlayLocal();
    }

    private IEnumerator ShowRoutine()
    {
        // Days pad to at least 3 digits and the other numbers to 9, so 42 shows as "042" or
        // "000000042".
        ShowNumber(m_days, m_daysText, "D3");
        yield return new WaitForSeconds(0.3f);
        ShowNumber(m_income, m_incomeText, "D9");
        yield return new WaitForSeconds(0.3f);
        ShowNumber(m_outcome, m_outcomeText, "D9");
        yield return new WaitForSeconds(0.3f);
        ShowNumber(m_money, m_moneyText, "D9");
        yield return new WaitForSeconds(0.3f);
    }

    private void ShowNumber(int pAmount, Text pText, string pFormat)
    {
        // Each call captures its own counter, so the four tweens share no state.
        int current = 0;
        DOTween.To(() => current, (int a) => current = a, pAmount, 0.15f).OnUpdate(() => pText.text = current.ToString(pFormat));
    }

    public void Hide()
    {
        m_canvasGroup.Hide(1);
    }

    public void BindDays(int pDays)
    {
        m_days = pDays;
    }

    public void BindIncomes(int pIncomes)
    {
        m_income = pIncomes;
    }

    public void BindOutcomes(int pOutcomes)
    {
        m_outcome = pOutcomes;
    }

    public void BindFinalMoney(int pFinalMoney)
    {
        m_money = pFinalMoney;
    }

}
