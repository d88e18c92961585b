/*
 * Tracks bots in a list and creates them over the network. SpawnBot instantiates the
 * "CharacterBot" prefab as a Photon scene object, and each bot adds itself through OnBotSpawned
 * when its BotController.Init runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    public class BotsManager : MonoBehaviour
    {
        public List<BotController> Bots;

        /// <summary>
        /// Counts bots whose character is currently spawned, walking the whole list on every read.
        /// </summary>
        public int SpawnedBotsNumber
        {
            get
            {
                int result = 0;

                for(int i=0, ii = Bots.Count; i<ii;i++)
                {
                    if (Bots[i].character.Spawned)
                        result++;
                }

                return result;
            }
        }

        public int BotsNumber
        {
            get
            {
                return Bots.Count;
            }
        }

        private void Awake()
        {
            Bots = new List<BotController>();
        }

        public void SpawnBot()
        {
            string botName = "CharacterBot";

            GameObject botObject = PhotonNetwork.InstantiateSceneObject(botName, Vector3.zero, Quaternion.identity, 0, null);
            // The random suffix from 1000 to 9999 renames only the local GameObject.
            botObject.name = botName + UnityEngine.Random.Range(1000, 10000);
        }

        public void OnBotSpawned(BotController bot)
        {
            Bots.Add(bot);
        }
    }
}
