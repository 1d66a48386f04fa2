/*
 * A HUD mission line whose hidden entries leave no gap in the layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionStateDisplay : MonoBehaviour
{
    [SerializeField] private Text m_missionTitle;
    [SerializeField] private Text m_missionInfo;

    private CanvasGroup m_canvasGroup;
    private LayoutElement m_layoutElement;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_layoutElement = GetComponent<LayoutElement>();
    }

    public void Bind(MissionModel pModel)
    {
        // Uses the last emitted state, so the kill count is as fresh as the latest Bind.
        var stateData = pModel.StateEmitter.LastValue;
        m_missionTitle.text = GameTextLoader.Load(pModel.Data.TitleID);
        // Appends progress to the info text, such as "<info> 3 / 10".
        m_missionInfo.text = $"{GameTextLoader.Load(pModel.Data.InfoID)} {stateData.CurrentKills} / {stateData.RequiredKills}";
    }

    public void Hide()
    {
        m_canvasGroup.Hide();
        // Ignoring layout lets the parent layout group close the gap this entry leaves.
        m_layoutElement.ignoreLayout = true;
    }

    public void Show()
    {
        m_canvasGroup.Show();
        m_layoutElement.ignoreLayout = false;
    }
}
