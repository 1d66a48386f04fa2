using System;
using System.IO;
using Photon.Pun;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the "Game" scene as the Player program does and runs its typed commands.
/// </summary>
static class GameRun
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
        PlayerHost.RegisterScene("Game", () => new GameObject("Game").AddComponent<GameInstaller>());
        PlayerHost.RegisterScene("LoadingScene", () => new GameObject("LoadingScene").AddComponent<LoadingScene>());
    }

    /// <summary>The title screen, connected to the lobby.</summary>
    public static string Title()
    {
        PhotonNetwork.Disconnect();
        var output = Capture(() => PlayerHost.LoadScene("Game"));
        return output + Run("frame 3");
    }

    /// <summary>A new room of that difficulty, with the local player in it.</summary>
    public static string Room(int pDifficulty = 2)
    {
        Title();
        return Run("click CreateRoom", $"click Difficulty{pDifficulty}", "frame 20");
    }

    public static string Run(params string[] pCommands) => Capture(() =>
    {
        foreach (var command in pCommands)
            PlayerHost.Execute(command);
    });

    public static string Capture(Action pAction)
    {
        var writer = new StringWriter();
        PlayerHost.Output = writer;
        pAction();
        return writer.ToString();
    }

    public static PlayerController Player => PlayerController.GetMyController();
    public static GameStateController State => UnitySingletonHelper<GameStateController>.GetOrFind();
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Puts the local player at a point, as if it had walked there.</summary>
    public static string MoveTo(Vector3 pPosition, int pFrames = 2)
    {
        Player.transform.position = pPosition;
        return Run($"frame {pFrames}");
    }
}
