/*
 * Tests the Photon layer: the ID properties set on room creation, lobby list merging, ownership of
 * room objects, and spawning through PhotonObjectPool. It also covers RPCs aimed at other clients,
 * and the popups shown for a taken room name or a master client switch. Each test starts from
 * GameRun.Room, and several return to the title to act from the lobby.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class PhotonTests
{
    [Fact]
    public void CreatingARoom_SetsTheRoomsPlayerIDToOne_AndTheLocalPlayersToZero()
    {
        GameRun.Room();
        // The room's PlayerID property is 1 while the local player's is 0, and the HUD shows that
        // as P0.
        Assert.Equal(1, PhotonNetwork.CurrentRoom.CustomProperties[PhotonController.PlayerID]);
        Assert.Equal(0, PhotonNetwork.LocalPlayer.CustomProperties[PhotonController.PlayerID]);
        Assert.Contains("GameHud(Clone)/Player/ID: P0", GameRun.Run("ui"));
    }

    [Fact]
    public void ALobbyUpdateWithOnlyTheChangedRooms_KeepsTheKnownOnes()
    {
        GameRun.Room();
        // Two rooms are created one after the other, so the lobby knows both names.
        var known = PhotonNetwork.CurrentRoom.Name;
        GameRun.Room();
        var changed = PhotonNetwork.CurrentRoom.Name;
        GameRun.Title();
        var photon = GameRun.Find<PhotonController>();
        // The private room list is read by reflection to build an update that holds only the
        // changed room.
        var rooms = (List<Photon.Realtime.RoomInfo>)typeof(PhotonController).GetField("m_roomList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(photon);
        photon.OnRoomListUpdate(rooms.Where(r => r.Name == changed).ToList());
        // Joining the room missing from that update still works, so the known room was kept.
        Assert.True(photon.JoinRoom(known));
    }

    [Fact]
    public void RoomObjectsBelongToTheMasterClient()
    {
        GameRun.Room();
        var view = GameRun.State.GetComponent<PhotonView>();
        // The state controller's view is a room object owned by the local master client, apart
        // from the player's own view.
        Assert.True(view.IsMine);
        Assert.Equal(PhotonNetwork.LocalPlayer, view.Owner);
        Assert.NotEqual(view.ViewID, GameRun.Player.PhotonView.ViewID);
    }

    [Fact]
    public void NetworkedObjectsComeFromThePhotonObjectPool()
    {
        GameRun.Room();
        ((PhotonObjectPool)PhotonNetwork.PrefabPool).AssignPooled(PrefabPath.Item);
        var item = ItemUtility.SpawnItem(Vector2.zero, 5);
        Assert.Equal("Item Pool", item.transform.parent.name);
        Assert.Equal(5, item.Data.ID);
        // PhotonNetwork.Destroy returns the object to the pool, which renames it with .disabled
        // and deactivates it.
        PhotonNetwork.Destroy(item.gameObject);
        Assert.Equal(PrefabPath.Item + ".disabled", item.name);
        Assert.False(item.gameObject.activeSelf);
    }

    [Fact]
    public void AnRpcToOthersDoesNotRunHere()
    {
        GameRun.Room();
        UnitySingletonHelper<BulletController>.GetOrFind().SpawnBullet(7, Vector2.zero, new Vector2(1, 0));
        // Only the local bullet exists; the call sent to other clients did not spawn another one
        // here.
        Assert.Single(Object.FindObjectsOfType<Projectile>());
    }

    [Fact]
    public void ATakenRoomName_FailsTheCreation_AndTheTitleShowsTheError()
    {
        GameRun.Room();
        var taken = PhotonNetwork.CurrentRoom.Name;
        GameRun.Title();
        // The title is first put into a pending join with the code zzzzz.
        GameRun.Run("click JoinRoom", "type RoomCode zzzzz", "click Join", "click Yes", "wait 0.5");
        // Creating a room under a name that is already taken must fail.
        PhotonNetwork.CreateRoom(taken);
        var ui = GameRun.Run("frame 2", "ui");
        // The failure reaches the title as a popup carrying Photon's error text.
        Assert.Contains("Popup(Clone)/Holder/Text: A game with the specified id already exist.", ui);
        Assert.False(PhotonNetwork.InRoom);
    }

    [Fact]
    public void WhenTheMasterClientSwitches_TheReloadedSceneShowsTheError()
    {
        GameRun.Room();
        // The master switch is simulated for the local player; the scene then reloads out of the
        // room and shows the popup.
        GameRun.Find<PhotonController>().OnMasterClientSwitched(PhotonNetwork.LocalPlayer);
        var ui = GameRun.Run("frame 5", "ui");
        Assert.False(PhotonNetwork.InRoom);
        Assert.Contains("Popup(Clone)/Holder/Text: 방장이 방을 떠났습니다.", ui);
    }
}
