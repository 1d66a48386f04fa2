/*
 * Drives a running game room through the day cycle with scripted input and waits. It then checks
 * the emitted time and money, the spawned objects, the result and HUD text, and the player's
 * hunger and death. Every test starts with GameRun.Room, and most walk into the next-day object
 * first.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DayTests
{
    static IPlayerModel Model => GameRun.Player.GetComponent<IPlayerModel>();

    /// <summary>Walks from the team base into the next-day object and waits for the fade.</summary>
    static string StartNextDay() => GameRun.Run("hold D", "wait 0.5", "release D", "wait 2.5");

    [Fact]
    public void AllPlayersAtTheNextDayObject_FadeIntoTheNextDay_WithItsResult()
    {
        GameRun.Room();
        var output = StartNextDay();
        Assert.Contains("[audio] Day_Switch", output);
        // The switch lands on date 1 at hour 8. With no money set, the single charge leaves the
        // account at -100, which matches the one row and the Account line.
        Assert.Equal(1, GameRun.State.TimeEmitter.LastValue.Dates);
        Assert.Equal(8, GameRun.State.TimeEmitter.LastValue.Hours);
        Assert.Equal(3, Object.FindObjectsOfType<MissionObject>().Length);
        Assert.Equal(-100, GameRun.State.MoneyEmitter.LastValue);
        var ui = GameRun.Run("ui");
        Assert.Contains("DayResult(Clone)/Date: D+1", ui);
        Assert.Contains("DayResult(Clone)/Transactions/Row1/Name: 집세", ui);
        Assert.Contains("DayResult(Clone)/Account: -100", ui);
        Assert.DoesNotContain("Row2", ui);
        Assert.Contains("GameHud(Clone)/Date: 09/01", ui);
        Assert.Equal(0f, GameRun.Find<ScreenEffect>().GetComponentInChildren<UnityEngine.UI.Image>().color.a);
        Assert.Equal(20f, Model.CurrentHunger);
    }

    [Fact]
    public void WithMoneyForFood_ThePlayersAreFedAtDayEnd()
    {
        GameRun.Room();
        GameRun.State.SetMoney(1000);
        StartNextDay();
        // Money falls by 150, from 1000 to 850. Of that, 100 is the same 집세 charge as on the unfed
        // day, now in the second row, and hunger ends at 28 instead of 20.
        Assert.Equal(850, GameRun.State.MoneyEmitter.LastValue);
        Assert.Equal(28f, Model.CurrentHunger);
        Assert.Contains("Row2/Name: 집세", GameRun.Run("ui"));
    }

    [Fact]
    public void TheClockRuns_WarnsClosesTheGate_AndEndsTheDayIntoTheNext()
    {
        GameRun.Room();
        StartNextDay();
        var dayBlock = GameRun.Find<DayBlockingObject>();
        var monsters = Object.FindObjectsOfType<Monster>().Length;
        var output = GameRun.Run("wait 70");
        Assert.Contains("[audio] Gate_Warning", output);
        Assert.Contains("[audio] Gate_Close", output);
        Assert.True(Object.FindObjectsOfType<Monster>().Length > monsters);
        Assert.Equal(16f, Model.CurrentHunger);
        output = GameRun.Run("wait 25");
        Assert.Contains("[log] Ending Day", output);
        Assert.Equal(2, GameRun.State.TimeEmitter.LastValue.Dates);
        // dayBlock was found before the day ended; this test relies on UnityEngine.Object's ==
        // operator, which reports a destroyed object as null.
        Assert.True(dayBlock == null);
    }

    [Fact]
    public void APlayerWhoDiesInsideTheNextDayObject_IsCountedDownOnLeaving()
    {
        GameRun.Room();
        StartNextDay();
        var nextDay = GameRun.Find<NextDayObject>();
        // Reads the private m_playerCount by reflection, so renaming that field breaks this test
        // at run time rather than at compile time.
        int Counted() => (int)typeof(NextDayObject).GetField("m_playerCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(nextDay);
        Assert.Equal(1, Counted());
        GameRun.Player.GetComponent<Entity>().TakeDamage(999);
        GameRun.MoveTo(new Vector3(1.5f, -3.5f, 0));
        Assert.True(GameRun.Player.IsDead);
        Assert.Equal(0, Counted());
    }

    [Fact]
    public void StarvationKills()
    {
        GameRun.Room();
        StartNextDay();
        // Hunger is set to exactly zero, and 45 seconds of starving then bring health to zero or
        // below.
        Model.AddHunger(-Model.CurrentHunger);
        GameRun.Run("wait 45");
        Assert.True(GameRun.Player.IsDead);
        Assert.True(Model.CurrentHealth <= 0);
    }
}
