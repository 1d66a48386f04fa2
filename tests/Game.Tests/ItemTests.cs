/*
 * Tests item pickup in a freshly created room. Each test drops an item next to the local player
 * with ItemUtility.SpawnItem and advances frames so the pickup display can notice it. It then
 * presses E and checks the HUD text, the player's stats or health, or which ItemObjects remain in
 * the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    /// <summary>
    /// Spawns item pID at the player's position shifted by pDx along x, so a negative pDx puts it
    /// on the player's left.
    /// </summary>
    static ItemObject Drop(int pID, float pDx = 0.5f) => ItemUtility.SpawnItem(GameRun.Player.transform.position + new Vector3(pDx, 0, 0), pID);

    [Fact]
    public void NearAnItem_TheDisplayShowsIt_AndEPicksAStatItemIntoTheHud()
    {
        GameRun.Room();
        var item = Drop(5);
        Assert.Contains("ItemDisplay(Clone)/Name: 조준경", GameRun.Run("frame", "ui"));
        var ui = GameRun.Run("key E", "ui");
        // Unity's overloaded == reports a destroyed object as null, so this proves the picked-up
        // ItemObject was destroyed.
        Assert.True(item == null);
        Assert.Contains("GameHud(Clone)/Items/Holder(Clone)/Icon: [5]", ui);
        Assert.DoesNotContain("ItemDisplay(Clone)", ui);
        // Item 5 is expected to bring the Damage stat to 8 once it is held.
        Assert.Equal(8f, GameRun.Player.GetComponent<IPlayerModel>().Stat.GetValue(PlayerStatType.Damage));

        // Sending an empty array through the HUD's receiver must remove the icons it showed
        // before.
        GameRun.Find<GameHudView>().ItemDataReceiver.OnReceive(new ItemData[0]);
        Assert.DoesNotContain("Items/Holder(Clone)/Icon", GameRun.Run("ui"));
    }

    [Fact]
    public void TheHealpackHeals()
    {
        GameRun.Room();
        // Health starts at 100 and drops to 50 here, so the asserted 80 means the healpack (ID 1)
        // restores 30.
        GameRun.Player.GetComponent<Entity>().TakeDamage(50);
        Drop(1);
        GameRun.Run("frame", "key E");
        Assert.Equal(80f, GameRun.Player.GetComponent<Entity>().Health);
    }

    [Fact]
    public void AGunIsEquipped_AndTheOldGunDropped()
    {
        GameRun.Room();
        // -0.5 places the gun on the left of the player instead of the default right.
        Drop(301, -0.5f);
        var ui = GameRun.Run("frame", "key E", "ui");
        Assert.Contains("GameHud(Clone)/WeaponName: Sniper", ui);
        Assert.Equal(301, GameRun.Player.GetComponent<PlayerShooterController>().Weapon);
        // The only ItemObject left is the previously held gun, ID 102, which is dropped when 301
        // is equipped.
        Assert.Equal(102, Assert.Single(Object.FindObjectsOfType<ItemObject>()).Data.ID);
    }

    [Fact]
    public void AFullStackRefusesTheItem()
    {
        GameRun.Room();
        // Three pickups of item 3 fill its stack, so the fourth drop is expected to be refused and
        // logged as 3 / 3.
        for (var i = 0; i < 3; i++)
        {
            Drop(3);
            GameRun.Run("frame", "key E");
        }
        var last = Drop(3);
        Assert.Contains("[log] 3 / 3", GameRun.Run("frame", "key E"));
        Assert.True(last != null);
        // Speed is checked after the refusal, so the fourth drop must not have added another
        // bonus.
        Assert.Equal(5.5f, GameRun.Player.GetComponent<IPlayerModel>().Stat.GetValue(PlayerStatType.Speed));
    }
}
