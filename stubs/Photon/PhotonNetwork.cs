// Stand-in for Photon PUN: a plain in-process server with one local client, connected only
// in-process (no address, no network). The server keeps its rooms while the process runs; a room
// caches its networked instantiations and buffered RPCs and replays them to a joining client.
// Callbacks go out from a hidden object on the frame loop, a frame after their request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    /// <summary>Resources.Load and Object.Instantiate; the instance comes back inactive for PhotonNetwork to set up.</summary>
    public class DefaultPool : IPunPrefabPool
    {
        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            var prefab = Resources.Load<GameObject>(prefabId);
            if (prefab == null)
            {
                Debug.LogError($"DefaultPool failed to load \"{prefabId}\". Make sure it's in a \"Resources\" folder.");
                return null;
            }
            var wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            var instance = Object.Instantiate(prefab, position, rotation);
            prefab.SetActive(wasActive);
            return instance;
        }

        public void Destroy(GameObject gameObject) => Object.Destroy(gameObject);
    }

    public static class PhotonNetwork
    {
        private class ServerRoom
        {
            public Room Room;
            public int NextActor = 1;
            public readonly Dictionary<int, int> NextViewID = new Dictionary<int, int>();
            public readonly List<Instantiation> Instantiations = new List<Instantiation>();
            public readonly List<BufferedRpc> Rpcs = new List<BufferedRpc>();
        }

        private class Instantiation
        {
            public string PrefabId;
            public Vector3 Position;
            public Quaternion Rotation;
            public int Owner;
            public int[] ViewIDs;
        }

        private class BufferedRpc
        {
            public int ViewID;
            public int Sender;
            public string Method;
            public object[] Args;
        }

        private static readonly Dictionary<string, ServerRoom> s_rooms = new Dictionary<string, ServerRoom>();
        private static readonly Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
        private static readonly List<(int frame, Action action)> s_pending = new List<(int, Action)>();
        internal static readonly List<MonoBehaviourPunCallbacks> Targets = new List<MonoBehaviourPunCallbacks>();
        private static ServerRoom s_room;
        private static bool s_connecting;
        private static PhotonHandler s_handler;

        public static IPunPrefabPool PrefabPool { get; set; } = new DefaultPool();
        public static Player LocalPlayer { get; } = new Player();
        public static bool IsConnected { get; private set; }
        public static bool InRoom => s_room != null;
        public static Room CurrentRoom => s_room?.Room;
        public static bool IsMasterClient => s_room != null && s_room.Room.MasterClientId == LocalPlayer.ActorNumber;
        public static Player MasterClient => s_room != null && s_room.Room.Players.TryGetValue(s_room.Room.MasterClientId, out var master) ? master : null;

        private static void Queue(Action pAction)
        {
            if (s_handler == null)
            {
                var holder = new GameObject("[PhotonHandler]");
                Object.DontDestroyOnLoad(holder);
                s_handler = holder.AddComponent<PhotonHandler>();
            }
            s_pending.Add((Time.frameCount, pAction));
        }

        internal static void Dispatch()
        {
            foreach (var pending in s_pending.Where(p => p.frame < Time.frameCount).ToArray())
            {
                s_pending.Remove(pending);
                pending.action();
            }
        }

        private static void Callback(Action<MonoBehaviourPunCallbacks> pCall)
        {
            foreach (var target in Targets.ToArray())
            {
                if (target == null || !target.isActiveAndEnabled)
                    continue;
                try { pCall(target); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static bool ConnectUsingSettings()
        {
            if (IsConnected || s_connecting)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
                return false;
            }
            s_connecting = true;
            Queue(() =>
            {
                s_connecting = false;
                IsConnected = true;
                Callback(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static bool JoinLobby()
        {
            if (!IsConnected || InRoom)
                return false;
            Queue(() =>
            {
                Callback(t => t.OnJoinedLobby());
                var rooms = s_rooms.Values.Where(r => r.Room.IsOpen).Select(r => new RoomInfo { Name = r.Room.Name }).ToList();
                Callback(t => t.OnRoomListUpdate(rooms));
            });
            return true;
        }

        /// <summary>
        /// roomOptions is ignored, unlike PUN, which applies settings such as MaxPlayers and
        /// IsVisible to the new room; rooms here therefore have no player limit.
        /// </summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!IsConnected || InRoom)
                return false;
            Queue(() =>
            {
                if (s_rooms.ContainsKey(roomName))
                {
                    Callback(t => t.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                    return;
                }
                var room = new ServerRoom { Room = new Room { Name = roomName } };
                s_rooms[roomName] = room;
                Enter(room);
                Callback(t => t.OnCreatedRoom());
                Callback(t => t.OnJoinedRoom());
            });
            return true;
        }

        /// <summary>Returns whether the request went out; the answer comes as OnJoinedRoom or OnJoinRoomFailed.</summary>
        public static bool JoinRoom(string roomName)
        {
            if (!IsConnected || InRoom)
                return false;
            Queue(() =>
            {
                if (!s_rooms.TryGetValue(roomName, out var room) || !room.Room.IsOpen)
                {
                    Callback(t => t.OnJoinRoomFailed(32758, "Game does not exist"));
                    return;
                }
                Enter(room);
                Replay(room);
                Callback(t => t.OnJoinedRoom());
            });
            return true;
        }

        private static void Enter(ServerRoom pRoom)
        {
            LocalPlayer.ActorNumber = pRoom.NextActor++;
            pRoom.Room.Players[LocalPlayer.ActorNumber] = LocalPlayer;
            if (!pRoom.Room.Players.ContainsKey(pRoom.Room.MasterClientId))
                pRoom.Room.MasterClientId = LocalPlayer.ActorNumber;
            s_room = pRoom;
        }

        /// <summary>What the server sends a late joiner: the cached instantiations, then the buffered RPCs.</summary>
        private static void Replay(ServerRoom pRoom)
        {
            foreach (var instantiation in pRoom.Instantiations.ToArray())
                Spawn(instantiation);
            foreach (var rpc in pRoom.Rpcs.ToArray())
            {
                if (s_views.TryGetValue(rpc.ViewID, out var view) && view != null)
                    view.Execute(rpc.Method, rpc.Args);
            }
        }

        public static bool LeaveRoom()
        {
            if (!InRoom)
                return false;
            Leave();
            // Only OnConnectedToMaster follows; PUN also raises OnLeftRoom, which this stub
            // neither declares nor calls.
            Queue(() =>
            {
                if (IsConnected)
                    Callback(t => t.OnConnectedToMaster());
            });
            return true;
        }

        /// <summary>The server drops the player's instantiations and buffered RPCs (room objects' stay); this client destroys every networked object.</summary>
        private static void Leave()
        {
            var room = s_room;
            var actor = LocalPlayer.ActorNumber;
            var dropped = room.Instantiations.Where(i => i.Owner == actor).ToList();
            var droppedViews = new HashSet<int>(dropped.SelectMany(i => i.ViewIDs));
            room.Instantiations.RemoveAll(dropped.Contains);
            room.Rpcs.RemoveAll(r => droppedViews.Contains(r.ViewID) || (r.Sender == actor && r.ViewID / 1000 != 0));
            room.Room.Players.Remove(actor);
            if (room.Room.MasterClientId == actor)
                room.Room.MasterClientId = room.Room.Players.Keys.FirstOrDefault();
            foreach (var view in s_views.Values.ToArray())
            {
                if (view != null)
                    ReturnToPool(view.gameObject);
            }
            s_views.Clear();
            s_room = null;
        }

        /// <summary>
        /// Takes effect at once and raises no callback, unlike PUN, which reports the end of the
        /// connection through OnDisconnected.
        /// </summary>
        public static void Disconnect()
        {
            if (InRoom)
                Leave();
            s_pending.Clear();
            s_connecting = false;
            IsConnected = false;
        }

        /// <summary>
        /// group and data are ignored, unlike PUN, which assigns the group to the new views and
        /// keeps data as their InstantiationData.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) =>
            NetworkInstantiate(prefabName, position, rotation, LocalPlayer.ActorNumber);

        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!IsMasterClient)
            {
                Debug.LogError("Failed to InstantiateRoomObject prefab: " + prefabName + ". Client should only call this as MasterClient.");
                return null;
            }
            return NetworkInstantiate(prefabName, position, rotation, 0);
        }

        private static GameObject NetworkInstantiate(string pPrefab, Vector3 pPosition, Quaternion pRotation, int pOwner)
        {
            if (!InRoom)
            {
                Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects when connected to a room.");
                return null;
            }
            var instantiation = new Instantiation { PrefabId = pPrefab, Position = pPosition, Rotation = pRotation, Owner = pOwner };
            var gameObject = Spawn(instantiation);
            if (gameObject != null)
                s_room.Instantiations.Add(instantiation);
            return gameObject;
        }

        /// <summary>Takes an inactive instance from the pool, gives its views their IDs and owner, then activates it.</summary>
        private static GameObject Spawn(Instantiation pInstantiation)
        {
            var gameObject = PrefabPool.Instantiate(pInstantiation.PrefabId, pInstantiation.Position, pInstantiation.Rotation);
            if (gameObject == null)
                return null;
            var views = gameObject.GetComponentsInChildren<PhotonView>(true);
            if (pInstantiation.ViewIDs == null)
            {
                s_room.NextViewID.TryGetValue(pInstantiation.Owner, out var next);
                pInstantiation.ViewIDs = views.Select(_ => pInstantiation.Owner * 1000 + ++next).ToArray();
                s_room.NextViewID[pInstantiation.Owner] = next;
            }
            for (var i = 0; i < views.Length; i++)
            {
                views[i].ViewID = pInstantiation.ViewIDs[i];
                views[i].OwnerActorNr = pInstantiation.Owner;
                s_views[views[i].ViewID] = views[i];
            }
            // No OnPhotonInstantiate call is made, unlike PUN, which calls it on components
            // implementing IPunInstantiateMagicCallback.
            gameObject.SetActive(true);
            return gameObject;
        }

        public static void Destroy(GameObject targetGo)
        {
            var view = targetGo == null ? null : targetGo.GetComponent<PhotonView>();
            if (view == null || !InRoom)
            {
                Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
                return;
            }
            if (!view.IsMine && !IsMasterClient)
            {
                Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor MasterClient taking over for owner who left: " + view);
                return;
            }
            var ids = new HashSet<int>(targetGo.GetComponentsInChildren<PhotonView>(true).Select(v => v.ViewID));
            s_room.Instantiations.RemoveAll(i => i.ViewIDs.Any(ids.Contains));
            s_room.Rpcs.RemoveAll(r => ids.Contains(r.ViewID));
            foreach (var id in ids)
                s_views.Remove(id);
            ReturnToPool(targetGo);
        }

        /// <summary>As PUN does, the object is disabled before the pool destroys or keeps it.</summary>
        private static void ReturnToPool(GameObject pGameObject)
        {
            pGameObject.SetActive(false);
            PrefabPool.Destroy(pGameObject);
        }

        internal static void SendRpc(PhotonView pView, string pMethod, RpcTarget pTarget, object[] pArgs)
        {
            if (!InRoom)
            {
                Debug.LogError("RPC method '" + pMethod + "' not sent because the client is not in a room.");
                return;
            }
            if (pTarget == RpcTarget.AllBuffered || pTarget == RpcTarget.AllBufferedViaServer || pTarget == RpcTarget.OthersBuffered)
                s_room.Rpcs.Add(new BufferedRpc { ViewID = pView.ViewID, Sender = LocalPlayer.ActorNumber, Method = pMethod, Args = pArgs });
            // AllViaServer and AllBufferedViaServer run at once here; in PUN the sender runs them
            // only when the server sends them back.
            var runsHere = pTarget != RpcTarget.Others && pTarget != RpcTarget.OthersBuffered && (pTarget != RpcTarget.MasterClient || IsMasterClient);
            if (runsHere)
                pView.Execute(pMethod, pArgs);
        }

        internal static Player FindPlayer(int pActor) =>
            pActor == 0 ? MasterClient : CurrentRoom != null && CurrentRoom.Players.TryGetValue(pActor, out var player) ? player : null;
    }

    /// <summary>PUN's hidden handler: dispatches the callbacks on the frame loop.</summary>
    public class PhotonHandler : MonoBehaviour
    {
        private void Update() => PhotonNetwork.Dispatch();
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID { get; internal set; }
        public int OwnerActorNr { get; internal set; }
        public bool IsRoomView => OwnerActorNr == 0;

        /// <summary>Room objects belong to the master client.</summary>
        public bool IsMine => PhotonNetwork.InRoom && (IsRoomView ? PhotonNetwork.IsMasterClient : OwnerActorNr == PhotonNetwork.LocalPlayer.ActorNumber);
        public Player Owner => PhotonNetwork.FindPlayer(OwnerActorNr);

        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            PhotonNetwork.SendRpc(this, methodName, target, parameters ?? Array.Empty<object>());

        /// <summary>Runs the [PunRPC] method of that name on this GameObject's components.</summary>
        internal void Execute(string pMethod, object[] pArgs)
        {
            // Stops at the first component with a match and requires the exact argument count, so
            // a method taking a trailing PhotonMessageInfo never matches; PUN invokes the method
            // on every matching component and supplies that PhotonMessageInfo.
            foreach (var component in GetComponents<MonoBehaviour>())
            {
                var method = component.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == pMethod && m.IsDefined(typeof(PunRPC), true) && m.GetParameters().Length == pArgs.Length);
                if (method == null)
                    continue;
                var parameters = method.GetParameters();
                var args = pArgs.Select((a, i) => a == null || parameters[i].ParameterType.IsInstanceOfType(a) ? a : Convert.ChangeType(a, parameters[i].ParameterType)).ToArray();
                try
                {
                    method.Invoke(component, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
            Debug.LogError($"PhotonView with ID {ViewID} has no (non-static) method \"{pMethod}\" marked with the [PunRPC](C#) or @RPC(JS) property! Args: {string.Join(", ", pArgs.Select(a => a?.GetType().Name))}");
        }

        public override string ToString() => $"View {ViewID} on {name}";
    }

    /// <summary>A MonoBehaviour whose overridable callbacks the server calls while it is enabled.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.Targets.Add(this);
        public virtual void OnDisable() => PhotonNetwork.Targets.Remove(this);

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }
}
