/*
 * Exposes the HUD's data as emitters: the local player's state, other players' states, time and
 * money strings, reload and shooter state, items and missions. The room code is a plain property,
 * and the model is disposable.
 */
using System.Collections.Generic;

public interface IGameHudModel : System.IDisposable
{
    IEmittable<PlayerState> PlayerStateEmitter { get; }
    IEmittable<IEnumerable<PlayerState>> OtherPlayersStateEmitter { get; }
    IEmittable<string> TimeEmitter { get; }
    IEmittable<string> MoneyEmitter { get; }
    IEmittable<ReloadState> ReloadStateEmitter { get; }
    IEmittable<ShooterState> ShooterStateEmitter { get; }
    IEmittable<IEnumerable<ItemData>> ItemDataEmitter { get; }
    IEmittable<IEnumerable<MissionModel>> MissionModelEmitter { get; }

    string RoomCode { get; }
}
