/*
 * Tests zombie behaviour against the local player. Zombie places the monster prefab as a room
 * object and binds it to -1. The tests check that it stays still until the player comes near,
 * bites with a cooldown, takes bullet and critical damage, and leaves a dead body. Random seeds
 * fix the rolls, and hits are counted from the Player_Hit and Zombie sound lines in the output.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class MonsterTests
{
    static Monster Zombie(Vector3 pPosition)
    {
        // A room object, like the monsters that missions spawn.
        var monster = PhotonNetwork.InstantiateRoomObject("Prefabs/Monster/1", pPosition, Quaternion.identity).GetComponent<Monster>();
        monster.Bind(-1);
        return monster;
    }

    [Fact]
    public void WalkingNearbyDrawsAggro_TheMonsterChases_AndHitsOnContactWithACooldown()
    {
        GameRun.Room();
        // A fixed seed makes the monster's random choices repeatable.
        Random.InitState(3);
        var monster = Zombie(GameRun.Player.transform.position + new Vector3(-3.5f, 0, 0));
        GameRun.Run("frame 5");
        // Three and a half units away, the zombie does not move before the player does.
        Assert.Equal(Vector2.zero, monster.GetComponent<Rigidbody2D>().velocity);
        // Walking left brings the player toward the zombie.
        GameRun.Run("hold A", "frame 10", "release A");
        var output = GameRun.Run("wait 5");
        var hits = output.Split('\n').Count(l => l.Contains("[audio] Player_Hit"));
        // The bite count depends on timing, so only a range is checked. Each Player_Hit line must
        // cost exactly 10 health, for example 3 hits leave 70.
        Assert.InRange(hits, 1, 6);
        Assert.Equal(100f - 10 * hits, GameRun.Player.GetComponent<Entity>().Health);
    }

    [Fact]
    public void AStandingPlayerIsBittenOncePerItsCooldown_UntilDead()
    {
        GameRun.Room();
        Random.InitState(5);
        Zombie(GameRun.Player.transform.position + new Vector3(-2f, 0, 0));
        GameRun.Run("hold A", "frame 2", "release A");
        var bites = new System.Collections.Generic.List<float>();
        // The loop is capped at 15 seconds of frames and stops as soon as the player dies.
        for (int i = 0; i < 60 * 15 && GameRun.Player.GetComponent<Entity>().Health > 0; i++)
        {
            if (GameRun.Run("frame").Contains("[audio] Player_Hit"))
                bites.Add(Time.time);
        }
        // Ten bites of 10 each take the full 100 health.
        Assert.Equal(10, bites.Count);
        // Zip pairs each bite with the previous one, and every gap must fall between 1 and 1.1
        // seconds.
        Assert.All(bites.Skip(1).Zip(bites), pair => Assert.InRange(pair.First - pair.Second, 1f, 1.1f));
    }

    [Fact]
    public void AZombieTouchingThePlayerIsHitByABulletSpawnedInsideIt()
    {
        GameRun.Room();
        // At 0.8 units the zombie is already touching the player.
        var monster = Zombie(GameRun.Player.transform.position + new Vector3(-0.8f, 0, 0));
        // R reloads, the wait lets the reload finish, and the mouse position sets the aim before
        // firing.
        GameRun.Run("key R", "wait 1.6", "mouse 690 540", "key Mouse0");
        Assert.True(monster.GetComponent<Entity>().Health < 30f);
    }

    [Fact]
    public void BulletsDamageIt_CritsMultiply_AndItDiesIntoADeadBody()
    {
        GameRun.Room();
        var monster = Zombie(GameRun.Player.transform.position + new Vector3(-3f, 0, 0));
        // A CriticalOdd decorator of 1 is expected to make every shot critical.
        GameRun.Player.GetComponent<IPlayerModel>().Stat.AddDecorator(new PlayerStatDecorator(PlayerStatType.CriticalOdd, 1));
        GameRun.Run("key R", "wait 1.6", "mouse 690 540");
        var output = GameRun.Run("key Mouse0", "frame 10");
        Assert.Contains("[audio] Zombie_Hit", output);
        // One critical bullet must leave the zombie at 21 health.
        Assert.Equal(21f, monster.GetComponent<Entity>().Health);
        // Holding fire for a second keeps shooting until the zombie dies.
        output = GameRun.Run("hold Mouse0", "wait 1", "release Mouse0", "frame");
        Assert.Contains("[audio] Zombie_Dead", output);
        // Unity's == reports the destroyed monster as null.
        Assert.True(monster == null);
        Assert.Single(GameObject.FindGameObjectsWithTag("ZombieDead"));
    }
}
