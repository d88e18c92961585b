/*
 * Drives one bot's input. It attaches a randomly chosen behaviour component, forwards per-frame
 * updates to it while the character is spawned, and respawns the character when it is not. Init
 * must run before RandomizeBot, since it caches the Character that the behaviour's Init reads and
 * registers the bot with GameCore.Bots. RandomizeBot must run before update or collisions, because
 * botLogic is set only there.
 */
using UnityEngine;

namespace ThrowIO
{
    public class BotController : PlayerInput
    {
        public Character character;
        public BotData data;
        public string botName;
        public Transform t;

        private float spawnWaitTime;
        private bool isWaitingForSpawn;
        private bool firstSpawn;

        private BotLogicBase botLogic;

        public void Init()
        {
            t = transform;
            character = GetComponent<Character>();
            GameCore.Bots.OnBotSpawned(this);
            firstSpawn = true;
        }

        public void RandomizeBot()
        {
            // Removes behaviours left from an earlier randomization, so only the new one is
            // initialised and updated.
            foreach (var botLogic in GetComponents<BotLogicBase>())
            {
                Destroy(botLogic);
            }

            data = Core.GameData.Bots.GetRandomBot();
            // The display name is a random base name plus '#' and a number from 999 to 9999998.
            botName = Core.GameData.BotNames.GetRandom() + "#" + UnityEngine.Random.Range(999,9999999);
            
            
            // In IO mode one roll in thirty (value 5) gives an idle bot; other modes always
            // use the battle royale logic.
            var botType = Random.Range(0, 30);
            if (GameCore.GameMode.Type == GameMode.IO)
            {
                if (botType == 5)
                {
                    botLogic = base.gameObject.AddComponent<BotLogicEmpty>();
                }
                else
                {
                    botLogic = base.gameObject.AddComponent<BotLogicGeneral>();    
                }
            }
            else
            {
                botLogic = base.gameObject.AddComponent<BotLogicBattleRoyaleGeneral>();
            }
            
            botLogic.Init(this);
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            if (character.Spawned)
            {
                botLogic.update(deltaTime);
            }
            else
            {
                updateSpawn(deltaTime);
            }
        }

        private void updateSpawn(float deltaTime)
        {
            if (!character.Spawned)
            {
                // Outside battle royale a dead bot respawns on its next update. In battle royale
                // only the first spawn happens here.
                if(firstSpawn || GameCore.GameMode.Type != GameMode.BattleRoyale)
                {
                    character.SpawnRandom(firstSpawn);
                    isWaitingForSpawn = false;
                    firstSpawn = false;
                    
                    // The behaviour resets its per-spawn state only after the character has been
                    // placed.
                    botLogic.onSpawned();
                }
            }
        }
        
        private void OnCollisionEnter(Collision collision) 
        {
            botLogic.CollisionWithObstacle(collision);
        }
    }
}
