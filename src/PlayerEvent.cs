/*
 * Pairs a Photon player with an event type, either join or exit, for PhotonController's event
 * emitter.
 */
using System;

public struct PlayerEvent
{
    public Photon.Realtime.Player Player { get; }
    public PlayerEventType Type { get; }

    public PlayerEvent(Photon.Realtime.Player pPlayer, PlayerEventType pType)
    {
        Player = pPlayer;
        Type = pType;
    }
}
