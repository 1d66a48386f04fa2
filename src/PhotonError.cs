/*
 * Pairs a message with an ErrorType for PhotonController's error emitter.
 */
using System;

using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public struct PhotonError
{
    public string Message { get; }
    public ErrorType Type { get; }

    public PhotonError(string pError, ErrorType pType)
    {
        Message = pError;
        Type = pType;
    }
}
