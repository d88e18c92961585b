/*
 * Networking enums and key constants; the byte-backed enums use explicit values, and LobbyType
 * skips 1.
 */
using System;

public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}

/// <summary>
/// Byte keys 0, 1 and 2 used for mode and two secret entries.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}

public enum EncryptionMode
{
    PayloadEncryption = 0,
    DatagramEncryption = 10
}

public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3
}

public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2
}

/// <summary>
/// As a Flags enum, Game | Actor = 0x01 | 0x02 = 0x03, which equals GameAndActor, so one value can
/// carry both bits.
/// </summary>
[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0x00,
    Game = 0x01,
    Actor = 0x02,
    GameAndActor = Game | Actor
}

public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2
}
