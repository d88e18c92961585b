/*
 * On the master client, None chooses a waiting time, spawns bots when online mode is off, and
 * sends Waiting; Waiting counts down and then sends Game. The waiting time is 2.5 seconds for
 * offline battle royale, a random 5 to 7 seconds for online battle royale, and zero for other
 * modes. Other clients count down only during Game and take the state and the time from the RPCs.
 */
using UnityEngine;
using Photon;

namespace ThrowIO
{
    /// <summary>
    /// Drives the match phases. The master client advances the states and sends them to the others;
    /// every client counts the timer down, and the master sends its whole seconds to the others.
    /// </summary>
    public class GameStates : Photon.PunBehaviour
    {
        public float Timer { get; private set; }
        /// <summary>
        /// Worked example: a Timer of 125.7 gives 2 minutes and 5 seconds. Both values are under
        /// 10, so both go through GetNumberWithZero.
        /// </summary>
        public string TimeString
        {
            get
            {
                int mins = Mathf.FloorToInt(Timer / 60);
                int secs = Mathf.FloorToInt(Timer % 60);
                string minutesText = (mins > 9 ? StringsCache.GetNumber(mins) : StringsCache.GetNumberWithZero(mins));
                string secondsText = (secs > 9 ? StringsCache.GetNumber(secs) : StringsCache.GetNumberWithZero(secs));
                return minutesText + ":" + secondsText;
            }
        }

        public bool initialized;

        public GameState state;

        /// <summary>
        /// Holds the last whole second the master sent, so that RpcSyncTime is sent once per change
        /// of second instead of on every frame.
        /// </summary>
        private short lastSyncedTime;

        private float timeFromLastBotSpawn;

        /// <summary>
        /// Update does nothing until this flag is set.
        /// </summary>
        public override void OnJoinedRoom()
        {
            base.OnJoinedRoom();
            initialized = true;
        }

        public override void OnLeftRoom()
        {
            base.OnLeftRoom();
            initialized = false;
        }

        private float waitingTime;

        private void Update()
        {
            if (!initialized)
                return;

            if (PhotonNetwork.isMasterClient)
            {
                switch (state)
                {
                    case GameState.None:
                        {
                            if (GameCore.GameMode.Type == GameMode.BattleRoyale)
                            {
                                // Random.Range with int arguments excludes its upper bound, so the
                                // wait is 5, 6 or 7 seconds.
                                if (PhotonNetwork.offlineMode)
                                    waitingTime = 2.5f;
                                else
                                    waitingTime = Random.Range(5, 8);
                            }
                            else
                            {
                                waitingTime = 0;
                            }

                            // setState runs before Timer is set, and it shows the game UI and
                            // spawns the local character.
                            setState(GameState.Waiting);
                            Timer = Core.GameSettings.Network.gameTime;

                            if(!PUNConnection.ONLINE_MODE)
                            {
                                int botsCount = 0;

                                switch(GameCore.TargetGameMode)
                                {
                                    default:
                                        {
                                            botsCount = Core.GameSettings.Bots.BotsNumber;
                                        }
                                        break;
                                    case GameMode.BattleRoyale:
                                        {
                                            botsCount = Core.GameSettings.Bots.BotsNumberBattleRoyale;
                                        }
                                        break;
                                }
                                
                                for (int i = 0; i < botsCount; i++)
                                {
                                    GameCore.Bots.SpawnBot();
                                }
                            }

                            // OthersBuffered keeps the RPC in the room buffer, so clients that
                            // join later also receive the state.
                            photonView.RPC("RpcSyncState", PhotonTargets.OthersBuffered, (short)state);
                            Core.UI.battle.BattleRoyaleWait();
                        }
                        break;

                    case GameState.Waiting:
                        {
                            waitingTime -= Time.deltaTime;

                            // With the 2.5-second offline wait, this fires on the first Waiting
                            // frame. The flag keeps the countdown UI from starting more than once.
                            if(waitingTime <= 2.5f && !battleRoyaleCountdownInited)
                            {
                                if (GameCore.GameMode.Type == GameMode.BattleRoyale)
                                {
                                    battleRoyaleCountdownInited = true;
                                    Core.UI.battle.BattleRoyaleCountDown();
                                }
                            }

                            if (waitingTime <= 0)
                            {
                                setState(GameState.Game);
                                photonView.RPC("RpcSyncState", PhotonTargets.OthersBuffered, (short)state);
                            }
                        }
                        break;

                    case GameState.Game:
                        {
                            // The timer stops at zero, and the state stays Game after it does.
                            Timer -= Time.deltaTime;

                            if (Timer < 0)
                                Timer = 0;

                            // Worked example: 59.9 floors to 59. When the timer drops to 58.x, the
                            // value changes and one RPC is sent. That RPC is not buffered, so a
                            // late joiner waits for the next change of second.
                            short curTimerValue = (short)Mathf.FloorToInt(Timer);
                            if (curTimerValue != lastSyncedTime)
                            {
                                lastSyncedTime = curTimerValue;
                                photonView.RPC("RpcSyncTime", PhotonTargets.Others, curTimerValue);
                            }
                        }
                        break;
                }
            }
            else
            {
                switch (state)
                {
                    case GameState.Game:
                        {
                            // Between syncs, other clients count down locally. In None and Waiting
                            // they do nothing.
                            Timer -= Time.deltaTime;

                            if (Timer < 0)
                                Timer = 0;
                        }
                        break;
                }
            }
        }

        private bool battleRoyaleCountdownInited;

        [PunRPC]
        private void RpcSyncTime(short rpcTime)
        {
            short curTimerValue = (short)Mathf.FloorToInt(Timer);

            // Only drift of more than 2 seconds is corrected, so small timing differences do not
            // make the clock jump. A local 58 against a sent 61 snaps to 61, while 59 against 60
            // is ignored.
            if (Mathf.Abs(rpcTime - curTimerValue) > 2)
            {
                Timer = rpcTime;
            }
        }

        [PunRPC]
        private void RpcSyncState(short stateShort)
        {
            setState((GameState)stateShort);

            switch(state)
            {
                case GameState.Game:
                    {
                        // Other clients start Game with the full game time, which matches the
                        // value the master set while in None.
                        Timer = Core.GameSettings.Network.gameTime;
                    }
                    break;
            }
        }

        /// <summary>
        /// Entering Waiting spawns GameCore.Me, so Me must already be set by then.
        /// </summary>
        private void setState(GameState newState)
        {
            state = newState;

            switch (state)
            {
                case GameState.Waiting:
                    {
                        Core.UI.SetState(UIState.Game);

                        GameCore.Me.SpawnRandom(false);
                    }
                    break;
            }
        }
    }
}
