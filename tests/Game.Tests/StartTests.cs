/*
 * Starts the built Player.dll as a child dotnet process, types a command script into its standard
 * input, and checks the transcript and exit code. The script creates a room, dumps the UI and a
 * scene tree, and sends an unknown command and a blocked button. It then quits through the title
 * menu.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void ThePlayerProgramStartsTheGame_RunsTypedCommands_AndQuits()
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Player.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = System.AppContext.BaseDirectory,
        };
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "game-tests-player");
        using var player = Process.Start(start);
        // ExitGame is refused while in game. Escape and Yes return to the title, where ExitGame
        // prints [quit] as the last line, and the '#' line produces no output.
        player.StandardInput.Write("frame 3\n# a comment\nclick CreateRoom\nclick Difficulty2\nframe 20\nui\ntree Game Map\nbogus\nclick ExitGame\nkey Escape\nclick Yes\nframe 20\nclick ExitGame\nframe 3\n");
        // Closing stdin ends the script. Reading all output before WaitForExit keeps the child
        // from stalling on a full output pipe.
        player.StandardInput.Close();
        var output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();
        Assert.Contains("[audio] Title_BGM", output);
        Assert.Contains("GameHud(Clone)/WeaponName: SMG", output);
        Assert.Contains("  TeamBase(Clone) (5.50, -3.50, 0.00) tag=TeamBase [GameStageTagObject, BoxCollider2D]", output);
        Assert.Contains("unknown command 'bogus'", output);
        Assert.Contains("no active, interactable button 'ExitGame'", output);
        Assert.DoesNotContain("# a comment", output);
        Assert.EndsWith("> click ExitGame\n[quit]\n", output.Replace("\r", ""));
        Assert.Equal(0, player.ExitCode);
    }
}
