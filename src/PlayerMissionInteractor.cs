/*
 * Lets the locally owned player interact with mission objects in trigger range. Trigger enter and
 * exit keep a list of nearby missions. Each Update first handles the E key for the mission chosen
 * on the previous frame, then picks the nearest uncleared mission as the new current one and shows
 * or hides the mission display. Accepting and clearing go through the game state controller, and
 * remote copies of the player ignore input and triggers.
 */
using DependencyInjection;
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMissionInteractor : MonoBehaviour
{
    private PhotonView m_photonView;

    private MissionObject m_currentMission;

    private PlayerController m_playerController;

    /// <summary>
    /// Missions whose trigger the player is inside. A mission cleared while listed stays in the
    /// list but is never chosen.
    /// </summary>
    private List<MissionObject> m_interactableMissions;

    private void Awake()
    {
        m_playerController = GetComponent<PlayerController>();
        m_photonView = GetComponent<PhotonView>();
        m_interactableMissions = new List<MissionObject>();
    }

    private void Update()
    {
        // Only the owning client's copy reacts, so each player drives only their own mission
        // display.
        if (!m_photonView.IsMine) return;

        if (Input.GetKeyDown(KeyCode.E) && !m_playerController.IsDead)
        {
            if (m_currentMission == null)
                return;

            var displayer = ServiceProvider.Global.GetService<IMissionDisplay>();

            // If the display currently shows this mission, it is hidden. If a mission is still
            // nearest, the selection below shows and rebinds the display in the same frame.
            if (displayer.Binded.Data.ID == m_currentMission.Data.ID)
                displayer.Hide();

            if (m_currentMission != null)
            {
                // A mission in NotAccepted state is accepted only if the game state controller agrees;
                // OnAccept runs only after that succeeds.
                if (m_currentMission.State == MissionStateType.NotAccepted && UnitySingletonHelper<GameStateController>.GetOrFind().AcceptMission(m_currentMission.Data))
                {
                    // Only the NotAccepted branch can accept. A mission that is in progress or
                    // clearable goes to the clear check below instead.
                    m_currentMission.OnAccept();
                }
                else if ((m_currentMission.State == MissionStateType.DoingMission || m_currentMission.State == MissionStateType.Clearable)
                    && UnitySingletonHelper<GameStateController>.GetOrFind().IsClearable(m_currentMission.Data.ID))
                {
                    // Clearing is reported to the controller with the mission's position before
                    // the mission object runs its own clear handling.
                    UnitySingletonHelper<GameStateController>.GetOrFind().ClearMission(m_currentMission.Data.ID, m_currentMission.transform.position);
                    m_currentMission.OnClear();
                }
            }
        }

        // The large starting distance makes any listed mission closer. If every mission is cleared
        // or the list is empty, the result stays null.
        float minDistance = 999999.0f;
        MissionObject closestMission = null;
        foreach (var mission in m_interactableMissions)
        {
            var distance = Vector2.Distance(mission.transform.position, transform.position);
            if (mission.State != MissionStateType.Cleared && distance < minDistance)
            {
                minDistance = distance;
                closestMission = mission;
            }
        }
        // Becomes the target for the next frame's E press.
        m_currentMission = closestMission;

        if (closestMission != null)
        {
            ShowUI(closestMission);
        }
        else
        {
            HideUI();
        }
    }

    private void ShowUI(MissionObject pMission)
    {
        var displayer = ServiceProvider.Global.GetService<IMissionDisplay>();
        displayer.Show();
        // Runs every frame while a mission is nearest, so the display follows whichever mission is
        // closest.
        displayer.Bind(pMission);
    }

    private void HideUI()
    {
        ServiceProvider.Global.GetService<IMissionDisplay>().Hide();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("Mission"))
            return;

        if (!m_photonView.IsMine)
            return;

        var missionObj = collision.GetComponent<MissionObject>();
        // Missions that are already cleared are never added.
        if (missionObj.State == MissionStateType.Cleared)
            return;

        m_interactableMissions.Add(missionObj);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.CompareTag("Mission"))
            return;

        if (!m_photonView.IsMine)
            return;

        if (collision == null)
            return;

        var missionObj = collision.GetComponent<MissionObject>();
        m_interactableMissions.Remove(missionObj);

        // Leaving a mission that is not the current one leaves the display as it is.
        if (missionObj != m_currentMission)
            return;

        HideUI();
    }
}
