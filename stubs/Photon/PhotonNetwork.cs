// Stand-in for PUN classic's PhotonNetwork and ClientState: offline mode as the library does it; online, a local server with this one client.
using System;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Only the states this stand-in passes through, plus ConnectedToNameServer, which the game checks for.
public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    Joining,
    Joined,
    Leaving,
    Disconnecting,
    Disconnected,
    ConnectedToNameServer
}

public static class PhotonNetwork
{
    // PUN's ConnectionState enum is declared by the game itself (src/PhotonEnums.cs), which this
    // assembly cannot name; connectionState hands out this value instead, which compares with a
    // member of any enum by name, so `connectionState != ConnectionState.Disconnected` binds.
    public struct ConnectionStateValue
    {
        private readonly string name;

        internal ConnectionStateValue(string name)
        {
            this.name = name;
        }

        public static bool operator ==(ConnectionStateValue state, Enum other)
        {
            return other != null && state.name == other.ToString();
        }

        public static bool operator !=(ConnectionStateValue state, Enum other)
        {
            return !(state == other);
        }

        public override bool Equals(object obj)
        {
            return obj != null && (obj is Enum || obj is ConnectionStateValue) && obj.ToString() == name;
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }
    }

    private const int MaxViewIds = 1000;

    private static bool offline;

    // State of the (local) server connection; offline mode leaves it as it is.
    private static ClientState state = ClientState.PeerCreated;

    // The room this client is in (offline or on the local server), or null.
    private static RoomOptions room;

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && !IsDisconnected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            offline = value;
            room = null;
            if (value)
            {
                SendMonoMessage("OnConnectedToMaster");
            }
        }
    }

    public static ConnectionStateValue connectionState
    {
        get
        {
            if (offline)
            {
                return new ConnectionStateValue("Connected");
            }
            switch (state)
            {
                case ClientState.PeerCreated:
                case ClientState.Disconnected:
                    return new ConnectionStateValue("Disconnected");
                case ClientState.ConnectingToMasterserver:
                    return new ConnectionStateValue("Connecting");
                case ClientState.Disconnecting:
                    return new ConnectionStateValue("Disconnecting");
                default:
                    return new ConnectionStateValue("Connected");
            }
        }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (offline)
            {
                return room != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            }
            return state;
        }
    }

    public static bool inRoom
    {
        get { return room != null; }
    }

    // The only client in its room is its master client; offline, always.
    public static bool isMasterClient
    {
        get { return offline || room != null; }
    }

    // Actor number of this client: 1 offline or in a room (the first and only player), else -1.
    internal static int LocalPlayerId
    {
        get { return offline || room != null ? 1 : -1; }
    }

    private static bool IsDisconnected
    {
        get { return state == ClientState.PeerCreated || state == ClientState.Disconnected; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline)
        {
            offlineMode = false;
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        if (!IsDisconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        state = ClientState.ConnectingToMasterserver;
        Engine.Post(() =>
        {
            if (state != ClientState.ConnectingToMasterserver)
            {
                return;
            }
            state = ClientState.ConnectedToMaster;
            SendMonoMessage("OnConnectedToMaster");
        });
        return true;
    }

    // Offline, disconnecting ends offline mode and calls back at once.
    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            room = null;
            SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        if (IsDisconnected || state == ClientState.Disconnecting)
        {
            return;
        }
        state = ClientState.Disconnecting;
        room = null;
        Engine.Post(() =>
        {
            if (state != ClientState.Disconnecting)
            {
                return;
            }
            state = ClientState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return EnterRoom("CreateRoom", roomOptions ?? new RoomOptions());
    }

    // No room is ever open on the local server (this client is its only player), so online the
    // random join fails; offline it enters the offline room, as PUN does.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (offline)
        {
            return EnterRoom("JoinRandomRoom", new RoomOptions { CustomRoomProperties = expectedCustomRoomProperties, MaxPlayers = expectedMaxPlayers });
        }
        if (state != ClientState.ConnectedToMaster)
        {
            Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnConnectedToMaster");
            return false;
        }
        Engine.Post(() =>
        {
            if (state == ClientState.ConnectedToMaster)
            {
                SendMonoMessage("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
            }
        });
        return true;
    }

    private static bool EnterRoom(string operation, RoomOptions roomOptions)
    {
        if (offline)
        {
            if (room != null)
            {
                Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            room = roomOptions;
            SendMonoMessage("OnJoinedRoom");
            return true;
        }
        if (state != ClientState.ConnectedToMaster)
        {
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnConnectedToMaster");
            return false;
        }
        state = ClientState.Joining;
        Engine.Post(() =>
        {
            if (state != ClientState.Joining)
            {
                return;
            }
            state = ClientState.Joined;
            room = roomOptions;
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + connectionStateDetailed);
            return false;
        }
        room = null;
        if (offline)
        {
            SendMonoMessage("OnLeftRoom");
            return true;
        }
        state = ClientState.Leaving;
        Engine.Post(() =>
        {
            if (state != ClientState.Leaving)
            {
                return;
            }
            state = ClientState.ConnectedToMaster;
            SendMonoMessage("OnLeftRoom");
        });
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return InstantiateFor(LocalPlayerId, prefabName, position, rotation);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return InstantiateFor(0, prefabName, position, rotation);
    }

    // Loads the Resources prefab and clones it with the views' ids and owner set before Awake.
    private static GameObject InstantiateFor(int ownerId, string prefabName, Vector3 position, Quaternion rotation)
    {
        if (room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        return Engine.Instantiate(prefab, position, rotation, clone =>
        {
            foreach (PhotonView view in clone.GetComponentsInChildren<PhotonView>(true))
            {
                view.ownerId = ownerId;
                view.viewID = AllocateViewId(ownerId);
            }
        });
    }

    // Ids of an owner's views are owner * 1000 + 1..999; the room's own (scene) views use 1..999.
    private static int AllocateViewId(int ownerId)
    {
        for (int subId = 1; subId < MaxViewIds; subId++)
        {
            int viewId = ownerId * MaxViewIds + subId;
            if (!PhotonView.IsUsed(viewId))
            {
                return viewId;
            }
        }
        throw new InvalidOperationException("No free view id for owner " + ownerId);
    }

    // PUN's callbacks: every behaviour of the loaded scenes that declares the method gets it.
    private static void SendMonoMessage(string methodName, params object[] args)
    {
        Engine.Broadcast(methodName, args);
    }

    static PhotonNetwork()
    {
        Engine.OnReset += Reset;
    }

    // Back to the state of a fresh start when the engine is reset.
    private static void Reset()
    {
        offline = false;
        state = ClientState.PeerCreated;
        room = null;
        PhotonView.ClearAll();
    }
}
