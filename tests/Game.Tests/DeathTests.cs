/*
 * Kills the local player in a running room and checks the death visuals, the counted-up death
 * screen and the exit path back to the title menu.
 */
using Photon.Pun;
using UnityEngine;
using Xunit;

public class DeathTests
{
    [Fact]
    public void AtZeroHealth_ThePlayerLooksDead_LeavesABody_AndTheDeathScreenCountsUp()
    {
        GameRun.Room();
        GameRun.Run("hold D", "wait 0.5", "release D", "wait 2.5");
        // Capture records the damage call's output, and Run adds the next 1.5 seconds and a UI
        // dump, so the death sound and the finished count-up sit in one string.
        var output = GameRun.Capture(() => GameRun.Player.GetComponent<Entity>().TakeDamage(999)) + GameRun.Run("wait 1.5", "ui");
        Assert.Contains("[audio] Player_Dead", output);
        Assert.True(GameRun.Player.IsDead);
        Assert.Equal(0.5f, GameRun.Player.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(LayerMask.NameToLayer("Dead"), GameRun.Player.gameObject.layer);
        Assert.Equal(AnimationState.DEATH, System.Linq.Enumerable.Single(Object.FindObjectsOfType<AniPlayer>(), a => a.name == "PlayerDead(Clone)").StateEmitter.LastValue);
        Assert.Contains("Death(Clone)/Days: 001", output);
        Assert.Contains("Death(Clone)/Income: 000000000", output);
        Assert.Contains("Death(Clone)/Outcome: -000000100", output);
        Assert.Contains("Death(Clone)/Money: -000000100", output);
    }

    [Fact]
    public void TheDeathScreenExit_LeavesTheRoom_ThroughTheLoadingScene_ToTheTitle()
    {
        GameRun.Room();
        // Exit is clicked one second after death, and the title menu shows only after ten more
        // frames.
        GameRun.Player.GetComponent<Entity>().TakeDamage(999);
        var loading = GameRun.Run("wait 1", "click Exit", "ui");
        Assert.Contains("Loading(Clone)/Text: Loading...", loading);
        Assert.False(PhotonNetwork.InRoom);
        Assert.Contains("Title(Clone)/Menu/CreateRoom", GameRun.Run("frame 10", "ui"));
    }
}
