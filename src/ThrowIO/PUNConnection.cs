/*
 * Manages the Photon session around a match. Init resets and reconnects, and JoinRoom checks
 * readiness, then starts a coroutine that either creates a private room or tries matchmaking
 * before creating a listed room. The Photon callbacks spawn the local character or send the player
 * back to the lobby. The static flags are shared with other code: UICore sets ForceDisconnect when
 * the player backs out of connecting, and GameEnded tells OnLeftRoom whether leaving the room was
 * expected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using ExitGames.Client.Photon;

namespace ThrowIO
{
    public class PUNConnection : PunBehaviour
    {
        /// <summary>
        /// When false, tryToJoinRoom creates a closed, hidden room for this player alone instead of
        /// matchmaking.
        /// </summary>
        public static bool ONLINE_MODE = false; 
        public static bool GameEnded = false;
        public static bool ForceDisconnect = false;

        /// <summary>
        /// Set only by OnJoinedRoom; tryToJoinRoom checks it after its fixed wait to decide whether
        /// to create a room itself.
        /// </summary>
        private bool roomJoined;

        public bool Connected { get; set; }

        /// <summary>
        /// Tears down any room and connection, waits a quarter second, then reconnects; Connected
        /// stays false until OnConnectedToMaster sets it, so it must run as a coroutine.
        /// </summary>
        public IEnumerator Init()
        {
            Connected = false;
            Debug.Log("Call leave room");
            PhotonNetwork.LeaveRoom(true);
            Debug.Log("Call disconnect");
            PhotonNetwork.Disconnect();
            yield return new WaitForSeconds(0.25f);
            Debug.Log("Call connect");
            PhotonNetwork.ConnectUsingSettings("v2");
        }

        public void Disconnect()
        {
            Connected = false;
            PhotonNetwork.Disconnect();
        }

        public override void OnConnectedToMaster()
        {
            base.OnConnectedToMaster();
            Debug.Log("connected to master");
            Connected = true;
        }

        public void JoinRoom()
        {
            Debug.Log("Enter waitAndStartGame JoinRoom");

            if (!Core.CanStartTheGame)
            {
                Debug.Log("Not connected waitAndStartGame JoinRoom");

                Core.LoadLobbyScene(delegate
                {
                    Core.UI.SetState(UIState.Lobby);
                    Core.Analytics.GameFailed(GameFailType.not_connected);
                });
                return;
            }
            else
            {
                Debug.Log("Connected waitAndStartGame JoinRoom");
            }

            ForceDisconnect = false;

            Core.UI.SetState(UIState.ConnectingToGame);

            // Cleared here so the check after the four-second wait reflects only this attempt.
            roomJoined = false;
            StartCoroutine(tryToJoinRoom());
        }

        private IEnumerator tryToJoinRoom()
        {
            yield return null;
            if (ONLINE_MODE == false)
            {
                RoomOptions roomOptions = new RoomOptions {
                    IsOpen = false,
                    IsVisible = false,
                    MaxPlayers = 10
                };
                PhotonNetwork.CreateRoom(null, roomOptions, null);
            }
            else
            {
                // The int cast comes before dividing, so skill groups levels in fives: level 14
                // gives 2, and levels 0 to 4 give 0.
                var skillLevel = (int)Core.Player.Balance.Level / 5;
                ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable { 
                    { "map", 1 }, 
                    { "skill", skillLevel }
                };

                PhotonNetwork.JoinRandomRoom(
                    expectedCustomRoomProperties, 
                    10
                );

                // The fallback is timed: if roomJoined is still false after four seconds, a room
                // is created with the same properties, listed in the lobby so other players'
                // random joins can match it.
                yield return new WaitForSeconds(4f);
                if (!roomJoined)
                {
                    RoomOptions roomOptions = new RoomOptions
                    {
                        CustomRoomPropertiesForLobby = new string[] { "map", "skill" },
                        CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { 
                            { "map", 1 }, 
                            { "skill", skillLevel }
                        },
                        MaxPlayers = 10
                    };
                    PhotonNetwork.CreateRoom(null, roomOptions, null);
                }
            }
        }

        public override void OnJoinedRoom()
        {
            // A join that completes after the player backed out of connecting is ignored entirely,
            // with no spawn and no base call.
            if (ForceDisconnect)
                return;

            base.OnJoinedRoom();
            roomJoined = true;
            Debug.Log("on joined to room");

            spawnPlayer();
            GameEnded = false;
            GameCore.Bonuses.OnJoinedRoomCustom();

            Core.Analytics.GameStarted();
        }

        public override void OnLeftRoom()
        {
            base.OnLeftRoom();

            Debug.Log("Left room");

            // While GameEnded is still false the exit was unplanned: with a local character the
            // player goes to rewards, otherwise the reference is cleared and only the lobby is
            // loaded.
            if (GameEnded)
                return;

            Debug.LogError("Left room without GameEnded");

            if (GameCore.Me != null)
            {
                GameEnded = true;
                Core.LoadLobbyScene(delegate
                {
                    Core.UI.SetState(UIState.GameRewards);
                });
            }
            else
            {
                GameCore.SetMe(null);
                Core.LoadLobbyScene(null);
            }

        }

        public override void OnDisconnectedFromPhoton()
        {
            base.OnDisconnectedFromPhoton();

            Debug.LogWarning("Disconnected from photon");
            Connected = false;

            // Losing the connection during a match counts as the match ending and leads to
            // rewards; losing it while connecting returns to the lobby; any other state only
            // clears Connected.
            if (Core.UI.state == UIState.Game || Core.UI.state == UIState.GameMenu || Core.UI.state == UIState.GameSettings)
            {
                GameEnded = true;
                Core.LoadLobbyScene(delegate
                {
                    Core.UI.SetState(UIState.GameRewards);
                });
            }

            if(Core.UI.state == UIState.ConnectingToGame)
            {
                GameEnded = false;
                Core.LoadLobbyScene(delegate
                {
                    Core.UI.SetState(UIState.Lobby);
                });
            }
        }

        private void spawnPlayer()
        {
            // Instantiated through Photon so the character exists for every client in the room,
            // then registered as the local player.
            GameCore.SetMe(PhotonNetwork.Instantiate("Character", Vector3.zero, Quaternion.identity, 0).GetComponent<Character>());
        }
    }
}
