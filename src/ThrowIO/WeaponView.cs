/*
 * Visual and audio settings for one weapon, matched to WeaponData by id: its placement in game,
 * lobby and shop, its icon, prefabs and sounds. defScale defaults to (1, 1, 1).
 */
using UnityEngine;

namespace ThrowIO
{
    [System.Serializable]
    public class WeaponView
    {
        public int id;
        public Vector3 defPosition;
        public Vector3 defRotation;

        public Vector3 lobbyPosition;
        public Vector3 lobbyRotation;

        public Vector3 shopPosition;
        public Vector3 shopRotation;
        public Sprite icon;

        public GameObject prefab;
        public GameObject bulletPrefab;
        public AudioClip shotAudio;
        public AudioClip hitBodyAudio;
        public AudioClip hitGroundAudio;

        public Vector3 defScale = Vector3.one;
    }
}
