/*
 * Checks world objects inside a created room and on the title screen: the day-gated portals, the
 * magazine trigger, light-caster visibility, the sound panel's mixer sliders and the popup's scale
 * tween. The player is moved with GameRun.MoveTo, whose returned output is joined with a "ui" dump
 * so a popup is found in either. The point (5.5,-3.5,0) is used to step off a trigger so that the
 * next MoveTo enters it again.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Portals are looked up fresh on every call. The tests use index 0 as the entrance and index 1
    /// as the destination.
    /// </summary>
    static MapPortal[] Portals() => Object.FindObjectsOfType<MapPortal>();

    [Fact]
    public void PortalsShowAPopupOnDayZero_TeleportByDay_AndShowItAgainFromTheWarningHour()
    {
        GameRun.Room();
        // On day zero, walking into the entrance shows the closed-gate popup instead of
        // teleporting.
        Assert.Contains("Popup(Clone)/Holder/Text: 게이트가 닫혀 있습니다.", GameRun.MoveTo(Portals()[0].transform.position) + GameRun.Run("ui"));
        GameRun.MoveTo(new Vector3(5.5f, -3.5f, 0));
        GameRun.State.NextDay();
        GameRun.MoveTo(Portals()[0].transform.position, 3);
        // After NextDay, entering the entrance puts the player on the other portal's position.
        Assert.Equal(Portals()[1].transform.position, GameRun.Player.transform.position);
        GameRun.MoveTo(new Vector3(5.5f, -3.5f, 0));
        GameRun.Run("wait 68");
        Assert.Contains("게이트가 닫혀 있습니다.", GameRun.MoveTo(Portals()[0].transform.position) + GameRun.Run("ui"));
        // After 68 more seconds the gate is closed again, so the player stays on the entrance.
        Assert.Equal(Portals()[0].transform.position, GameRun.Player.transform.position);
    }

    [Fact]
    public void TheMagazineTriggerShowsItsUi_UntilThePlayerLeaves()
    {
        GameRun.Room();
        Assert.DoesNotContain("Magazine(Clone)/Board", GameRun.Run("ui"));
        Assert.Contains("Magazine(Clone)/Board", GameRun.MoveTo(GameRun.Find<MagazineObject>().transform.position) + GameRun.Run("ui"));
        // The board hides once the player has stepped away and 20 frames have passed.
        Assert.DoesNotContain("Magazine(Clone)/Board", GameRun.MoveTo(new Vector3(5.5f, -3.5f, 0)) + GameRun.Run("frame 20", "ui"));
    }

    [Fact]
    public void TheLightCasterRevealsWhatItsRaysHit()
    {
        GameRun.Room();
        // The monster is spawned 2 units to the left of the player.
        var monster = PhotonNetwork.InstantiateRoomObject("Prefabs/Monster/1", GameRun.Player.transform.position + new Vector3(-2, 0, 0), Quaternion.identity);
        var renderer = monster.GetComponent<SpriteRenderer>();
        GameRun.Run("mouse 1300 540", "frame 2");
        // With the mouse at 1300 the monster is not lit and its renderer is clear. With the mouse
        // at 600 it becomes white. Two frames let the caster update.
        Assert.Equal(Color.clear, renderer.color);
        GameRun.Run("mouse 600 540", "frame 2");
        Assert.Equal(Color.white, renderer.color);
    }

    [Fact]
    public void TheSoundPanelSlidersSetTheMixer()
    {
        GameRun.Title();
        var ui = GameRun.Run("click Show", "ui");
        Assert.Contains("SoundPanel(Clone)/Panel/Close", ui);
        Assert.Contains("[log] Volume SFX is not -20", GameRun.Run("slide SFX -20"));
        Assert.True(Resources.Load<AudioMixer>("Sounds/Mixer").GetFloat("SFX", out var volume));
        // The slider writes the exposed "SFX" mixer parameter directly, here -20.
        Assert.Equal(-20f, volume);
        Assert.DoesNotContain("Panel/Close", GameRun.Run("click Close", "ui"));
        // Reopening the panel and sliding SFX back to 0 leaves the shared mixer asset at 0 for
        // other tests.
        GameRun.Run("click Show", "slide SFX 0");
    }

    [Fact]
    public void ThePopupOpensAndClosesWithItsScaleTween()
    {
        GameRun.Title();
        var popup = GameRun.Find<Popup>();
        var holder = popup.transform.Find("Holder");
        popup.ShowPopup(new PopupModel("hello"));
        Assert.Equal(0f, holder.localScale.x);
        GameRun.Run("wait 0.15");
        // The holder starts at scale 0, is about halfway at 0.15 s and reaches full scale by 0.35
        // s.
        Assert.InRange(holder.localScale.x, 0.45f, 0.55f);
        GameRun.Run("wait 0.2");
        Assert.Equal(1f, holder.localScale.x);
        popup.HidePopup();
        Assert.Contains("Popup(Clone)/Holder/Text: hello", GameRun.Run("wait 0.2", "ui"));
        // While closing, the text is still in the dump at 0.2 s; by 0.4 s the whole popup is gone.
        Assert.DoesNotContain("Popup(Clone)", GameRun.Run("wait 0.2", "ui"));

        popup.ShowPopup(new PopupModel("sure?", () => popup.ShowPopup(new PopupModel("done", () => { }))));
        // Pressing Yes runs a callback that opens a second popup. That popup shows and reaches
        // full scale normally.
        Assert.Contains("Popup(Clone)/Holder/Text: done", GameRun.Run("wait 0.4", "click Yes", "wait 0.4", "ui"));
        Assert.Equal(1f, holder.localScale.x);
    }
}
