/*
 * Networking enums for connection state, join kind, rigidbody and transform sync choices,
 * ownership, logging, server role and view sync. The file also declares a scene-loaded callback
 * and two interfaces. Implementers of IPunObservable read or write state through a PhotonStream.
 * Implementers of IPunPrefabPool create and remove GameObjects by prefab id.
 */
using UnityEngine;

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}

public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}

public delegate void OnSceneLoaded();

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>
/// Instantiate gets a prefab id with a world position and rotation; Destroy receives the same
/// GameObject type back.
/// </summary>
public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}
