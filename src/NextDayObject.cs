/*
 * Counts the living players standing in this trigger. Once the game state accepts the count, it
 * fades the screen over two seconds and advances to the next day. If the count stops meeting the
 * requirement during the fade, the fade is cancelled and the screen effect ended. The set of
 * counted players keeps the decrements on exit matched to the increments on entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NextDayObject : MonoBehaviour
{
    private int m_playerCount;
    private HashSet<PlayerController> m_countedPlayers = new HashSet<PlayerController>();
    private Coroutine m_fadeRoutine;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") == false)
        {
            return;
        }

        PlayerController controller = collision.GetComponent<PlayerController>();
        // A player who enters dead is not counted, and so is not counted down on leaving.
        if (controller.IsDead)
        {
            return;
        }

        if (controller.PhotonView.IsMine)
        {
            // The hint popup is shown only to the entering player's own client.
            FindObjectOfType<Popup>().ShowPopup(new PopupModel(GameTextLoader.Load(3109)));
        }

        m_countedPlayers.Add(controller);
        m_playerCount++;

        if (UnitySingletonHelper<GameStateController>.GetOrFind().CheckPlayerCountForNextDay(m_playerCount))
        {
            // m_fadeRoutine holds the most recently started fade, so an exit can stop it.
            m_fadeRoutine = StartCoroutine(FadeRoutine());
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") == false)
        {
            return;
        }

        PlayerController controller = collision.GetComponent<PlayerController>();
        // Remove returns false for players who were never counted, such as those who entered dead,
        // so the count drops only for players who were added.
        if (!m_countedPlayers.Remove(controller))
        {
            return;
        }

        if (controller.PhotonView.IsMine)
        {
            FindObjectOfType<Popup>().HidePopup();
        }

        m_playerCount--;

        if (UnitySingletonHelper<GameStateController>.GetOrFind().CheckPlayerCountForNextDay(m_playerCount) == false && m_fadeRoutine != null)
        {
            StopCoroutine(m_fadeRoutine);
            // EndFading is called here because stopping the coroutine from outside skips its own
            // cleanup.
            DependencyInjection.ServiceProvider.Global.GetService<IScreenEffect>().EndFading();
        }
    }

    private IEnumerator FadeRoutine()
    {
        float time = 0f;
        IScreenEffect screenEffect = DependencyInjection.ServiceProvider.Global.GetService<IScreenEffect>();
        screenEffect.ShowFading();
        do
        {
            // The fade amount rises linearly toward 1 over two seconds; for example, it is about
            // 0.5 after one second.
            screenEffect.SetFadingAmount(time / 2f);
            time += Time.deltaTime;

            // The requirement is checked every frame, so the fade cancels itself if the count
            // falls short.
            if (UnitySingletonHelper<GameStateController>.GetOrFind().CheckPlayerCountForNextDay(m_playerCount) == false)
            {
                screenEffect.EndFading();
                yield break;
            }

            yield return null;
        }
        while (time < 2f);

        FindObjectOfType<Popup>().HidePopup();
        FindObjectOfType<ControlGuide>().Hide();
        FindObjectOfType<MapPresenter>()?.Hide();

        // Reached only after the full two seconds, with the requirement met on every frame.
        UnitySingletonHelper<GameStateController>.GetOrFind().NextDay();
    }
}
