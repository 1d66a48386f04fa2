// Stand-in for Photon PUN: the realtime types (players, rooms, custom properties).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>A missing key reads as null, as Photon's Hashtable does.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        internal void Merge(Hashtable pOther)
        {
            if (ReferenceEquals(this, pOther) || pOther == null)
                return;
            foreach (var pair in pOther)
                base[pair.Key] = pair.Value;
        }
    }
}

namespace Photon.Realtime
{
    using Hashtable = ExitGames.Client.Photon.Hashtable;

    public class Player
    {
        public int ActorNumber { get; internal set; } = -1;
        public string NickName { get; set; }
        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>
        /// Merges into the local table at once and always returns true, as Room's method below
        /// does; Photon sends the change to the server and can return false.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties.Merge(propertiesToSet);
            return true;
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class RoomInfo
    {
        public string Name { get; internal set; }
        public bool IsOpen { get; set; } = true;
        public bool RemovedFromList { get; internal set; }
    }

    public class Room : RoomInfo
    {
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public Hashtable CustomProperties { get; } = new Hashtable();
        public int MasterClientId { get; internal set; }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties.Merge(propertiesToSet);
            return true;
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers { get; set; }
    }
}
