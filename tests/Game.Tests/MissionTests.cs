/*
 * Tests the mission flow on day 1. DayOneAt creates a room, runs the input that starts the day and
 * teleports the player onto a mission. The tests then accept the mission with E, kill the monsters
 * tagged with its ID, and clear it with E. They check the state changes, sounds, HUD lines, money
 * and item rewards, and the map's waypoint.
 */
using System.Linq;
using DependencyInjection;
using UnityEngine;
using Xunit;

public class MissionTests
{
    static MissionObject Mission(int pID) => MissionObject.GetMissionObject(pID);

    /// <summary>Day 1 brings missions 1, 2 and 3; the player stands at one of them.</summary>
    static MissionObject DayOneAt(int pID)
    {
        GameRun.Room();
        GameRun.Run("hold D", "wait 0.5", "release D", "wait 2.5");
        // MoveTo sets the position and waits two frames, so the mission display can react.
        GameRun.MoveTo(Mission(pID).transform.position);
        return Mission(pID);
    }

    static void KillItsMonsters(int pID)
    {
        // SpawnedBy ties each monster to the mission that spawned it; 999 damage is enough to kill
        // it.
        foreach (var monster in Object.FindObjectsOfType<Monster>().Where(m => m.SpawnedBy == pID))
            monster.GetComponent<Entity>().TakeDamage(999);
        // Two frames let the deaths reach the mission's kill count.
        GameRun.Run("frame 2");
    }

    [Fact]
    public void NearAMission_ItsDisplayShows_AndEAcceptsIt_SpawningItsMonsters()
    {
        var mission = DayOneAt(1);
        // A fixed seed makes the monster spawn positions repeatable.
        Random.InitState(1);
        Assert.Contains("MissionDisplay(Clone)/Name: 광장 정리", GameRun.Run("ui"));
        var output = GameRun.Run("key E", "ui");
        Assert.Contains("[audio] Mission_Deposit", output);
        Assert.Equal(MissionStateType.DoingMission, mission.State);
        // The HUD row shows the kill count as 0 / 2 straight after accepting.
        Assert.Contains("GameHud(Clone)/Missions/Mission1/Info: 광장의 좀비를 처치하세요. 0 / 2", output);
        var spawner = MonsterSpawner.FindMonsterSpawner(1).transform.position;
        var monsters = Object.FindObjectsOfType<Monster>().Where(m => m.SpawnedBy == 1).ToArray();
        Assert.Equal(2, monsters.Length);
        // Each monster spawned for mission 1 must be within 1.5 units of spawner 1.
        Assert.All(monsters, m => Assert.True(Vector3.Distance(m.transform.position, spawner) <= 1.5f));
        // Moving away from the mission hides its display.
        Assert.DoesNotContain("MissionDisplay(Clone)", GameRun.MoveTo(new Vector3(5.5f, -3.5f, 0)) + GameRun.Run("ui"));

        // A mission's spawn point may name another spawner than its spawn data does.
        new MissionModel(new MissionData(9, 0, 0, 0, 0, 0, 1, 1, 3, false, "")).Activate();
        var third = MonsterSpawner.FindMonsterSpawner(3).transform.position;
        var gathered = Object.FindObjectsOfType<Monster>().Where(m => m.SpawnedBy == 9).ToArray();
        Assert.Equal(2, gathered.Length);
        Assert.All(gathered, m => Assert.True(Vector3.Distance(m.transform.position, third) <= 1.5f));
    }

    [Fact]
    public void KillingItsMonstersMakesItClearable_AndEClearsItForTheReward()
    {
        var mission = DayOneAt(2);
        GameRun.Run("key E");
        Assert.Contains("[audio] Mission_ConditionClear", GameRun.Capture(() => KillItsMonsters(2)));
        Assert.Equal(MissionStateType.Clearable, mission.State);
        // The model's last emitted state holds the two kills.
        Assert.Equal(2, GameRun.State.GetModel(2).StateEmitter.LastValue.CurrentKills);
        var ui = GameRun.Run("key E", "ui");
        Assert.Equal(MissionStateType.Cleared, mission.State);
        Assert.Equal(50, GameRun.State.MoneyEmitter.LastValue);
        Assert.Equal(150, Assert.Single(GameRun.State.PositiveTransactions).Amount);
        // A cleared mission's row leaves the HUD.
        Assert.DoesNotContain("GameHud(Clone)/Missions/Mission1/Info", ui);
    }

    [Fact]
    public void AGunRewardMission_DropsTheGun()
    {
        var mission = DayOneAt(3);
        GameRun.Run("key E");
        KillItsMonsters(3);
        // The half-second wait lets the reward drop appear.
        GameRun.Run("key E", "wait 0.5");
        // The dropped gun, ID 102, must be the only one within 3 units of the mission.
        var gun = Assert.Single(Object.FindObjectsOfType<ItemObject>(), i => i.Data.ID == 102 && Vector3.Distance(i.transform.position, mission.transform.position) < 3);
        // It lands two units below the mission, checked to two decimal places.
        Assert.Equal(mission.transform.position.y - 2, gun.transform.position.y, 2);
        // A gun reward adds no positive money transaction.
        Assert.Empty(GameRun.State.PositiveTransactions);
    }

    [Fact]
    public void TheMapListsTheMissions_AndLocateHighlightsTheWaypoint()
    {
        DayOneAt(1);
        // Tab opens the map, which lists a row with a Locate button for each mission.
        var ui = GameRun.Run("key Tab", "ui");
        Assert.Contains("Map(Clone)/Missions/Mission3/Locate", ui);
        // Exactly one mission row shows its reward as ???.
        Assert.Single(ui.Split('\n'), l => l.Contains("/Reward: ???"));
        // The first bound mission data is the one behind the Mission1 row.
        var first = MissionObject.GetBindedMissionDatas()[0];
        GameRun.Run("click Mission1/Locate", "frame");
        // The Highlight sprite's parent must sit at that mission's point.
        var highlighted = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name == "Highlight").transform.parent;
        Assert.Equal(MissionPoint.GetMissionPoint(first.ID).transform.position, highlighted.position);
        // After 3 seconds the highlight is gone.
        GameRun.Run("wait 3");
        Assert.DoesNotContain(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Highlight");
        // Closing the map also removes the waypoints.
        GameRun.Run("key Tab");
        Assert.DoesNotContain(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "WayPoint(Clone)");
    }
}
