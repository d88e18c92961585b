/*
 * Applies last-player-standing rules. On the first frame in the Game state, it subscribes to the
 * death event of every registered character. Each death refreshes the alive and kills counters,
 * declares victory for the survivor when one is left, and records the local player's place. When
 * another player's death leaves only the local player alive, that player gets first place. Two
 * seconds later the room is left and the lobby loads on the rewards screen.
 */
using System;
using UnityEngine;

namespace ThrowIO
{
    public class GameModeBattleRoyale : GameModeBase
    {
        public override GameMode Type { get { return GameMode.BattleRoyale; } }

        /// <summary>
        /// This field is static so that WayPoints can read the ring, and Awake sets it.
        /// </summary>
        public static BattleRoyaleRing ring;

        protected override void Awake()
        {
            base.Awake();
            ring = FindObjectOfType<BattleRoyaleRing>();
            Core.UI.battle.UpdateBattleRoyaleNumbers(0, 0);
        }

        /// <summary>
        /// The count is recomputed over PlayersInRoom on every read.
        /// </summary>
        public int AlivePlayersNumber
        {
            get
            {
                int count = 0;
                foreach (var character in GameCore.PlayersInRoom)
                {
                    if (!character.isDead)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        private bool inited;

        private void Update()
        {
            // Subscription happens only once, so characters added to PlayersInRoom after this
            // frame are never subscribed.
            if (GameCore.States.state == GameState.Game && inited == false)
            {
                Core.UI.battle.UpdateBattleRoyaleNumbers(AlivePlayersNumber, GameCore.MinePlayerStats.Kills);

                foreach (var character in GameCore.PlayersInRoom)
                {
                    character.onDead += onDead;
                }

                inited = true;
            }
        }

        private void onDead(Character character)
        {
            Core.UI.battle.UpdateBattleRoyaleNumbers(AlivePlayersNumber, GameCore.MinePlayerStats.Kills);

            if (AlivePlayersNumber == 1)
            {
                foreach (var c in GameCore.PlayersInRoom)
                {
                    if (!c.isDead)
                    {
                        c.SetVictory();
                    }
                }
            }

            // When another player dies, only the win case applies. When the local player dies,
            // their place is the alive count plus one.
            if (!character.isMine)
            {
                if (AlivePlayersNumber == 1 && !GameCore.Me.isDead)
                {
                    GameCore.SetBattleRoyalePlace(GameCore.Me.photonView.viewID, 1);
                    PUNConnection.GameEnded = true;
                    Core.WaitBefore(2f, () =>
                    {
                        PhotonNetwork.LeaveRoom(true);

                        Core.LoadLobbyScene(() =>
                        {
                            Core.UI.SetState(UIState.GameRewards);
                        });
                    });
                }
            }
            else
            {
                // Worked example: if 3 players are still alive when the local player dies, the
                // local player's place is 4.
                GameCore.SetBattleRoyalePlace(GameCore.Me.photonView.viewID, AlivePlayersNumber + 1);
            }
        }
    }
}
