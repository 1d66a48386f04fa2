/*
 * Drives the title screen and room flow through GameRun's scripted command strings ("click",
 * "type", "key", "frame", "ui"), then checks the printed UI tree, the log output and Photon state
 * after each step. Each test starts from GameRun.Title or GameRun.Room, so it builds its own
 * screen rather than relying on an earlier test. UI is checked by path substrings such as
 * "Title(Clone)/Menu/CreateRoom", so a renamed object or parent breaks these assertions.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class TitleAndRoomTests
{
    [Fact]
    public void Title_PlaysBgm_AndShowsTheMainMenu()
    {
        var output = GameRun.Title();
        // The returned output carries log lines such as the audio entry. The menu itself is read
        // from a separate "ui" dump.
        Assert.Contains("[audio] Title_BGM", output);
        var ui = GameRun.Run("ui");
        Assert.Contains("Title(Clone)/Menu/CreateRoom", ui);
        // Difficulty buttons live under CreateMenu, so their absence shows the submenu starts
        // closed.
        Assert.DoesNotContain("CreateMenu/Difficulty1", ui);
    }

    [Fact]
    public void CreateRoomMenu_OpensWithFourDifficulties_AndCloses()
    {
        GameRun.Title();
        var ui = GameRun.Run("click CreateRoom", "ui");
        Assert.All(new[] { 1, 2, 3, 4 }, d => Assert.Contains($"CreateMenu/Difficulty{d}", ui));
        // Closing is checked by the whole "CreateMenu" prefix leaving the dump, not just one
        // button.
        Assert.DoesNotContain("CreateMenu", GameRun.Run("click CreateExit", "ui"));
    }

    [Fact]
    public void CharacterSelect_KeepsTheChoice_AndRebindsThePortraits()
    {
        GameRun.Title();
        var ui = GameRun.Run("click CharacterSelect", "click Character3", "ui");
        // The choice is stored as an int under the PlayerPrefs key "ch".
        Assert.Equal(3, PlayerPrefs.GetInt("ch"));
        // Portraits are rebound on selection: the chosen character shows its Alive sprite and the
        // others show their Dead sprite.
        Assert.Contains("Character3/Portrait: [3_Alive]", ui);
        Assert.Contains("Character1/Portrait: [1_Dead]", ui);
        // Twenty frames give the room time to be created and the player to be spawned, so its name
        // can be checked.
        GameRun.Run("click CharacterExit", "click CreateRoom", "click Difficulty2", "frame 20");
        Assert.StartsWith("Player_3", GameRun.Player.name);
        // Selecting Character1 again leaves "ch" at 1 for the tests that run after this one.
        GameRun.Run("click CharacterSelect", "click Character1");
    }

    [Fact]
    public void JoiningAnUnknownCode_ShowsThePopupWithTheCode()
    {
        GameRun.Title();
        // The code is typed in lowercase but shows as ZZZZZ in the popup, so it is uppercased
        // before it is shown. One frame lets the failed join reach the popup.
        var ui = GameRun.Run("click JoinRoom", "type RoomCode zzzzz", "click Join", "frame", "ui");
        Assert.Contains("Popup(Clone)/Holder/Text: [ZZZZZ] 방을 찾을 수 없습니다.", ui);
        Assert.False(PhotonNetwork.InRoom);
    }

    [Fact]
    public void CreatingARoom_BringsRoomObjects_ThePlayerAtTheTeamBase_AndTheHud()
    {
        // Room(3) creates a room at difficulty 3. The creator is master client, and room objects
        // such as the sound manager and bullet controller exist.
        GameRun.Room(3);
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.NotNull(GameRun.Find<PhotonSoundManager>());
        Assert.NotNull(GameRun.Find<BulletController>());
        Assert.Equal(3, GameRun.State.Difficulty);
        var teamBase = GameRun.Find<GameStageObject>().GetTagObject(GameStageTag.TeamBase);
        // The player spawns exactly on the stage's TeamBase tag object.
        Assert.Equal(teamBase.transform.position, GameRun.Player.transform.position);
        var ui = GameRun.Run("ui");
        Assert.Contains($"GameHud(Clone)/RoomCode: {PhotonNetwork.CurrentRoom.Name}", ui);
        // A fresh player starts at 80 of 80 health with the Pistol and hunger slot 4 full.
        Assert.Contains("GameHud(Clone)/Player/HealthText: 80 / 80", ui);
        Assert.Contains("GameHud(Clone)/WeaponName: Pistol", ui);
        Assert.Contains("Player/Hunger4: [HungerFull]", ui);
        Assert.Contains("ControlGuide(Clone)/Guide/Keys", ui);
        // Right after creation, the time emitter's last value prints as "-".
        Assert.Equal("-", GameRun.State.TimeEmitter.LastValue.ToString());
    }

    [Fact]
    public void EscapeThenYes_ReturnsToTheTitle_AndTheRoomCanBeJoinedAgainByItsCode()
    {
        GameRun.Room(4);
        var code = PhotonNetwork.CurrentRoom.Name;
        // Money is set before leaving so the rejoin below can show it came back from the room.
        GameRun.State.SetMoney(500);
        // Escape opens the confirmation popup; one frame is needed before it shows in the dump.
        Assert.Contains("타이틀로 돌아가시겠습니까?", GameRun.Run("key Escape", "frame", "ui"));
        GameRun.Run("click Yes", "frame 20");
        Assert.False(PhotonNetwork.InRoom);
        Assert.Contains("Title(Clone)/Menu/JoinRoom", GameRun.Run("ui"));

        // Rejoining with the lowercased code still finds the room, and the HUD shows the code in
        // its original case.
        var ui = GameRun.Run("click JoinRoom", $"type RoomCode {code.ToLower()}", "click Join", "frame 20", "ui");
        Assert.Contains($"GameHud(Clone)/RoomCode: {code}", ui);
        Assert.Equal(4, GameRun.State.Difficulty);
        Assert.Equal(500, GameRun.State.MoneyEmitter.LastValue);
        // Only one PlayerController exists after rejoining, so the player from before leaving is
        // not left in the scene.
        Assert.Single(Object.FindObjectsOfType<PlayerController>());
    }
}
