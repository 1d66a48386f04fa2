/*
 * Drives a game room through GameRun's scripted commands (hold, release, key, wait, frame, mouse,
 * ui) and checks the player's position, animation state, logged audio cues, live projectiles and
 * HUD text. Each test starts with GameRun.Room. Later Run calls in the same test continue from
 * where the last one stopped, so the order of commands within a test matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Collects the Rigidbody2D of every Projectile now in the scene. The single-bullet and
    /// five-pellet counts depend on no other projectiles existing at that moment.
    /// </summary>
    static Rigidbody2D[] Bullets() => Object.FindObjectsOfType<Projectile>().Select(p => p.GetComponent<Rigidbody2D>()).ToArray();

    [Fact]
    public void WalkingMovesThePlayer_WithTheWalkSound()
    {
        GameRun.Room();
        // Run returns the text logged during the commands, which is where '[audio] name' lines
        // appear.
        var output = GameRun.Run("hold A", "wait 0.5");
        Assert.Equal(AnimationState.WALK, GameRun.Player.GetComponent<AniPlayer>().StateEmitter.LastValue);
        GameRun.Run("release A", "frame");
        // After half a second of walking and one frame to settle, the player is expected at x 3.5,
        // checked to one decimal place.
        Assert.Equal(3.5f, GameRun.Player.transform.position.x, 1);
        Assert.Contains("[audio] Player_Walk", output);
        Assert.Equal(AnimationState.IDLE, GameRun.Player.GetComponent<AniPlayer>().StateEmitter.LastValue);
    }

    [Fact]
    public void WallsStopThePlayer_AndTheLedgeOnlyFromAbove()
    {
        GameRun.Room();
        // Holding A for 4.5 s runs the player into the wall, so it must stop at exactly (1.4,
        // -3.5).
        GameRun.Run("hold A", "wait 4.5", "release A", "frame");
        Assert.Equal(new Vector3(1.4f, -3.5f, 0), GameRun.Player.transform.position);
        GameRun.MoveTo(new Vector3(5, -10, 0));
        // Starting below the ledge, moving up must pass through it and end above y -6. Moving down
        // afterwards must land on top of it at y -6.6, so the ledge blocks only from above.
        GameRun.Run("hold W", "wait 1.5", "release W", "frame");
        Assert.True(GameRun.Player.transform.position.y > -6f);
        GameRun.Run("hold S", "wait 1", "release S", "frame");
        Assert.Equal(-6.6f, GameRun.Player.transform.position.y, 3);
    }

    [Fact]
    public void RollDashes_ThenWaitsForItsCooldown()
    {
        GameRun.Room();
        // The second Space comes 0.3 s after the first, inside the cooldown, so it must not roll
        // again. One second later it rolls again.
        var first = GameRun.Run("hold S", "key Space", "wait 0.3");
        var second = GameRun.Run("key Space", "release S", "frame");
        Assert.Contains("[audio] Player_Roll", first);
        Assert.DoesNotContain("Player_Roll", second);
        Assert.True(GameRun.Player.transform.position.y < -6f);
        Assert.Contains("[audio] Player_Roll", GameRun.Run("wait 1", "key Space"));
    }

    [Fact]
    public void Shooting_NeedsAReload_ThenSpendsAmmoOnBulletsTowardTheMouse()
    {
        GameRun.Room();
        var shooter = GameRun.Player.GetComponent<PlayerShooterController>();
        // The room starts with an empty magazine, so firing only plays NoAmmo. The 1.6 s wait
        // covers the reload, which fills the magazine to 30.
        Assert.Contains("[audio] NoAmmo", GameRun.Run("mouse 690 270", "key Mouse0", "frame"));
        Assert.Contains("[audio] Reload_Rifle", GameRun.Run("key R", "wait 1.6"));
        Assert.Equal(30, shooter.ShooterStateEmitter.LastValue.LeftBullet);
        // With the mouse at (690, 270), the one bullet must have negative x and y velocity and
        // cost one round. Holding fire for 0.5 s then spends four to six more rounds.
        var shot = GameRun.Run("key Mouse0");
        Assert.Contains("[audio] Fire_SMG", shot);
        var bullet = Assert.Single(Bullets());
        Assert.True(bullet.velocity.x < 0 && bullet.velocity.y < 0);
        Assert.Equal(29, shooter.ShooterStateEmitter.LastValue.LeftBullet);
        GameRun.Run("hold Mouse0", "wait 0.5", "release Mouse0", "frame");
        Assert.InRange(shooter.ShooterStateEmitter.LastValue.LeftBullet, 23, 25);

        // Binding null and then a fresh DefaultShooterModel must republish weapon 102 with an
        // empty magazine.
        shooter.BindModel(null);
        shooter.BindModel(new DefaultShooterModel());
        Assert.Equal((102, 0), (shooter.ShooterStateEmitter.LastValue.Data.ID, shooter.ShooterStateEmitter.LastValue.LeftBullet));
    }

    [Fact]
    public void AShotgunSpreadsItsPelletsAroundTheAim()
    {
        GameRun.Room();
        GameRun.Player.EquipWeapon(401);
        GameRun.Run("key R", "wait 2.1", "wait 1", "mouse 690 540", "key Mouse0", "frame 5");
        // Angles are shifted into 0 to 360 and sorted, so a pellet at -170 degrees reads 190. This
        // keeps the spread around 180 in one run: 160 to 200 in steps of 10.
        var angles = Bullets().Select(b => Mathf.Atan2(b.velocity.y, b.velocity.x) * Mathf.Rad2Deg).Select(a => a < 0 ? a + 360 : a).OrderBy(a => a).ToArray();
        Assert.Equal(new[] { 160f, 170f, 180f, 190f, 200f }, angles.Select(a => (float)System.Math.Round(a)));
        Assert.Equal(5, GameRun.Player.GetComponent<PlayerShooterController>().ShooterStateEmitter.LastValue.LeftBullet);
    }

    [Fact]
    public void ReloadFillsTheHudAmmoBar()
    {
        GameRun.Room();
        var during = GameRun.Run("key R", "wait 0.75", "ui");
        // At 0.75 s into the reload the fill reads 0.5. After the reload the line carries no fill
        // value, and stripping carriage returns makes the check independent of line endings.
        Assert.Contains("GameHud(Clone)/Ammo/Fill: [Blank] fill 0.5", during);
        var after = GameRun.Run("wait 1", "ui");
        Assert.Contains("GameHud(Clone)/Ammo/Fill: [Blank]\n", after.Replace("\r", ""));
    }

    [Fact]
    public void KeysHideTheWeapon_Dance_ToggleTheGuide_AndTheMap()
    {
        GameRun.Room();
        var holder = GameRun.Player.transform.Find("WeaponHolder");
        // H toggles the WeaponHolder scale between zero and one.
        GameRun.Run("key H");
        Assert.Equal(Vector3.zero, holder.localScale);
        GameRun.Run("key H");
        Assert.Equal(Vector3.one, holder.localScale);

        // The dance lasts only while T is held. Two frames after release the player is idle again.
        GameRun.Run("hold T", "frame 5");
        Assert.Equal(AnimationState.DANCE, GameRun.Player.GetComponent<AniPlayer>().StateEmitter.LastValue);
        GameRun.Run("release T", "frame 2");
        Assert.Equal(AnimationState.IDLE, GameRun.Player.GetComponent<AniPlayer>().StateEmitter.LastValue);

        // The guide starts out showing, and G clears its isShowing flag.
        var guide = GameRun.Find<ControlGuide>().GetComponentInChildren<Animator>();
        Assert.True(guide.GetBool("isShowing"));
        GameRun.Run("key G");
        Assert.False(guide.GetBool("isShowing"));

        // The first Tab opens the map, whose Time child appears in the ui dump. A second Tab
        // removes it.
        Assert.Contains("Map(Clone)/Time", GameRun.Run("key Tab", "ui"));
        Assert.DoesNotContain("Map(Clone)", GameRun.Run("key Tab", "ui"));
    }
}
