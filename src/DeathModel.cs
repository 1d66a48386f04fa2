/*
 * Supplies an end-of-game summary read fresh from the GameStateController on every call: the day
 * count, summed incomes, summed outcomes and the last money value. On Awake it registers itself
 * with the IDeathPresenter on the same GameObject. Exiting leaves the Photon room, shows a loading
 * screen, disconnects, and then reloads the current scene.
 */
using System.Collections;
using DependencyInjection;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeathModel : MonoBehaviour, IDeathModel
{
    private void Awake()
    {
        // An IDeathPresenter must be on this same GameObject, or this call fails with a null
        // reference.
        GetComponent<IDeathPresenter>().BindModel(this);
    }

    public int GetDays()
    {
        return UnitySingletonHelper<GameStateController>.GetOrFind().TimeEmitter.LastValue.Dates;
    }

    public int GetIncomes()
    {
        // With no transactions the loop never runs and the total stays 0.
        var incomes = UnitySingletonHelper<GameStateController>.GetOrFind().PositiveTransactions;
        int result = 0;
        foreach (var income in incomes)
        {
            result += income.Amount;
        }

        return result;
    }

    public int GetOutcomes()
    {
        var outcomes = UnitySingletonHelper<GameStateController>.GetOrFind().NegativeTransactions;
        int result = 0;
        foreach (var outcome in outcomes)
        {
            result += outcome.Amount;
        }

        return result;
    }

    public int GetFinalMoney()
    {
        return UnitySingletonHelper<GameStateController>.GetOrFind().MoneyEmitter.LastValue;
    }

    public void OnContinue()
    {
    }

    public void OnExit()
    {
        FindObjectOfType<PhotonController>().LeaveRoom();
        ServiceProvider.Global.GetService<ILoadingScreen>().ShowLoading();
        StartCoroutine(ExitRoutine());
    }

    private IEnumerator ExitRoutine()
    {
        PhotonNetwork.Disconnect();
        // Polls each frame until the disconnect completes, so the scene reload never starts while
        // still connected.
        yield return new WaitUntil(() => !PhotonNetwork.IsConnected);
        // Loads the scene that is already active, by its own name, which restarts it.
        LoadingScene.LoadScene(SceneManager.GetActiveScene().name);
    }
}
