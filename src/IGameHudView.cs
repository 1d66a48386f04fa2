/*
 * Mirrors the HUD model with one receiver for each emitted value, with matching value types, so
 * each emitter has a counterpart here. The room code is shown by a plain method call instead.
 */
using System.Collections.Generic;

public interface IGameHudView
{
    IReceiver<PlayerState> PlayerStateReceiver { get; }
    IReceiver<IEnumerable<PlayerState>> OtherPlayersStateReceiver { get; }
    IReceiver<string> TimeReceiver { get; }
    IReceiver<string> MoneyReceiver { get; }
    IReceiver<ReloadState> ReloadStateReceiver { get; }
    IReceiver<ShooterState> ShooterStateReceiver { get; }
    IReceiver<IEnumerable<ItemData>> ItemDataReceiver { get; }
    IReceiver<IEnumerable<MissionModel>> MissionModelReceiver { get; }

    void ShowRoomCode(string pRoomCode);
    void Show();
    void Hide();
}
