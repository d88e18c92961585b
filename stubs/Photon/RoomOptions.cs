// Stand-in for PUN classic's RoomOptions and TypedLobby: the settings a room is created with.
using ExitGames.Client.Photon;

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;

    public bool IsOpen { get; set; } = true;

    public byte MaxPlayers { get; set; }

    public Hashtable CustomRoomProperties { get; set; }

    public string[] CustomRoomPropertiesForLobby { get; set; }
}

public class TypedLobby
{
}
