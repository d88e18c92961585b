/*
 * A ScriptableObject asset groups the game's tunable settings blocks, which are filled in the
 * Unity inspector. Init must run before any kill-effect key or color lookup or quest-icon lookup,
 * because it builds those dictionaries. Init also creates a pool through Core.CreatePool for each
 * point prefab. CardsSettings does not depend on Init and builds its lookup lazily on first
 * access. AppStoreLink picks the store link from the platform the game is running on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    [CreateAssetMenu(fileName = "GameSettings", menuName = "Data/GameSettings")]
    public class GameSettings : ScriptableObject
    {
        public string AndroidStoreLink;
        public string ItuneStoreLink;

        public string AppStoreLink
        {
            get
            {
                // Every platform other than Android, including the editor and desktop builds, gets
                // the iTunes link.
                if (Application.platform == RuntimePlatform.Android)
                {
                    return AndroidStoreLink;
                }
                else
                {
                    return ItuneStoreLink;
                }
            }
        }
        
        public CameraSettings Camera;
        public ControlSettings Control;
        public NetworkSettings Network;
        public UIIcons Icons;
        public AudioSettings Audio;
        public ColorsSettings Colors;
        public BotsSettings Bots;
        public PrefabSettings Prefabs;
        public KillEffectSettings KillEffects;


        public void Init()
        {
            // Requests one pool for each entry in pointPrefabs, passing 300 each time; a prefab
            // listed twice is passed twice.
            foreach(GameObject prefab in Prefabs.pointPrefabs)
            {
                Core.CreatePool(prefab, 300);
            }

            // These two calls fill the lookup dictionaries; until they run, the quest-icon getter
            // and the kill-effect getters see null dictionaries.
            Icons.Init();
            KillEffects.Init();
        }
        
    }

    [Serializable]
    public class EffectColors
    {
        public EffectType type;
        public Color color;
    }
    
    [Serializable]
    public class KillEffectSettings
    {
        public EffectColors[] colors;

        /// <summary>
        /// Filled by Init from the inspector array `colors`.
        /// </summary>
        private Dictionary<EffectType, Color> colorsDic;
        private Dictionary<EffectType, string> effectKeys;

        public void Init()
        {
            colorsDic = new Dictionary<EffectType, Color>();
            foreach(EffectColors color in colors)
            {
                // Dictionary.Add throws on a repeated key, so each EffectType may appear only once
                // in colors.
                colorsDic.Add(color.type, color.color);
            }

            // The string keys are fixed in code rather than set in the inspector; only these five
            // effect types have one.
            effectKeys = new Dictionary<EffectType, string>();
            effectKeys.Add(EffectType.Bullseye, "bullseye");
            effectKeys.Add(EffectType.Butcher, "butcher");
            effectKeys.Add(EffectType.MegaKill, "megakill");
            effectKeys.Add(EffectType.TripleKill, "triple_kill");
            effectKeys.Add(EffectType.DoubleKill, "double_kill");
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for any type outside the five keyed in Init.
        /// </summary>
        public string GetKey(EffectType type)
        {
            return effectKeys[type];
        }
        
        /// <summary>
        /// Throws for any type that has no entry in colors.
        /// </summary>
        public Color GetColor(EffectType type)
        {
            return colorsDic[type];
        }
    }
    [Serializable]
    public class PrefabSettings
    {
        public GameObject[] pointPrefabs;
    } 
    [Serializable]
    public class BotsSettings
    {
        public int BotsNumber;
        public int BotsNumberBattleRoyale;
    }

    [Serializable]
    public class ColorsSettings
    {
        public Color ReloadingProgressBarActive;
        public Color ReloadingProgressBarUnactive;
    }
    
    [Serializable]
    public class CardsSettings
    {
        public CardSettings[] Cards;

        /// <summary>
        /// A lazily built cache of Cards, keyed by card type.
        /// </summary>
        private Dictionary<CardType, CardSettings> cardDic;
        public Dictionary<CardType, CardSettings> CardsDic
        {
            get
            {
                // The cache is rebuilt whenever it is null or empty, so an empty Cards array is
                // scanned again on every access; changes to Cards after a non-empty build are not
                // picked up.
                if(cardDic == null || cardDic.Count == 0)
                {
                    cardDic = new Dictionary<CardType, CardSettings>();
                    foreach(CardSettings card in Cards)
                    {
                        // A repeated cardType makes Add throw, which leaves a partly filled cache
                        // behind.
                        cardDic.Add(card.cardType, card);
                    }
                }

                return cardDic;
            }
        }
    }

    [Serializable]
    public class CardSettings
    {
        public CardType cardType;
        public Sprite backSprite;
        public Color circlesColor;
        public Color lightColor;
    }

    [Serializable]
    public class CameraSettings
    {
        public float cameraZDef = -2.2f;
        public float cameraZScope = -1.5f;
        public float cameraFowDef = 50.0f;
        public float cameraFowScope = 25f;
        public float cameraFowSniperScope = 10f;
        public float cameraZSniperScope = 0.9f;
        public float minVerticleAngle = -50;
        public float maxVerticleAngle = 50;
        public float inputFactor = 15000f;
        public float scopingFactor = 0.2f;
        public float cameraZColliding = 0.5f;
        public float cameraCollidingWaiting = 1.0f;
        public float collidingSpeed = 5.0f;
    }

    [Serializable]
    public class ControlSettings
    {
        public float inputMoveClamp = 0.5f;
    }

    [Serializable]
    public class NetworkSettings
    {
        public float waitForPlayersTime = 10.0f;
        /// <summary>
        /// 2f * 60f evaluates to 120.
        /// </summary>
        public float gameTime = 2f * 60f;
    }

    [Serializable]
    public class UIIcons
    {
        public Sprite SoftMoneySmall;
        public Sprite SoftMoneyBig;
        public Sprite HardMoneySmall;
        public Sprite HardMoneyBig;
        public Sprite MedkitBig;
        public Sprite CommonQualityBg;
        public Sprite RareQualityBg;
        public Sprite LegendaryQualityBg;
        public Sprite ChestClosed;
        public Sprite ChestOpened;

        public QuestIconData[] QuestIcons;

        /// <summary>
        /// Built by Init from QuestIcons.
        /// </summary>
        private Dictionary<QuestType, Sprite> questIcons;

        public void Init()
        {
            questIcons = new Dictionary<QuestType, Sprite>();
            foreach(QuestIconData data in QuestIcons)
            {
                // A quest type that appears twice in QuestIcons makes Add throw.
                questIcons.Add(data.type, data.icon);
            }
        }

        public Sprite GetQuestIcon(QuestType type)
        {
            // Unlike the kill-effect getters, an unknown type returns null here instead of
            // throwing, as long as Init has run.
            if(questIcons.ContainsKey(type))
            {
                return questIcons[type];
            }

            return null;
        }

        public Sprite GetBackgroundByQuality(Quality quality)
        {
            switch(quality)
            {
                case Quality.Common:
                    return CommonQualityBg;
                case Quality.Legendary:
                    return LegendaryQualityBg;
                case Quality.Rare:
                    return RareQualityBg;
                // Quality values other than these three give null, so callers must handle a
                // missing background.
                default:
                    return null;
            }
        }
    }

    [Serializable]
    public class QuestIconData
    {
        public QuestType type;
        public Sprite icon;
    }

    [Serializable]
    public class AudioSettings
    {
        public AudioClip[] LobbyClips;
        public AudioClip[] Clicks;
        public AudioClip[] PopupShow;
        public AudioClip[] PopupHide;
        public AudioClip WeaponChoose;
        public AudioClip Upgrade;
        public AudioClip Reward;
        public AudioClip ClickPlay;
        public AudioClip LevelUp;
        public AudioClip PoisonHit;
        public AudioClip CandyPoisonHit;
        public AudioClip ChestOpen;
        public AudioClip ChestShow;
        public AudioClip CollectGem;
        public AudioClip[] HitSounds;
        public AudioClip Death;
        public AudioClip Respawn;

        public AudioClip HitSound
        {
            get
            {
                // A new random pick on each read, so two reads in a row can return different
                // clips; the int overload excludes Length, which keeps the index in range.
                return HitSounds[UnityEngine.Random.Range(0, HitSounds.Length)];
            }
        }
    }
}
