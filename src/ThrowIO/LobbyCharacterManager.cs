/*
 * Keeps the lobby character model in step with the player's chosen skin and weapon. Awake
 * registers a static instance and listens to Core.Player.OnChanged. The static helpers act through
 * that instance and do nothing when there is none, for example after OnDestroy has cleared it.
 * Spawns go to the first slot of playerSpawns, and a burst of clouds marks a skin change.
 */
using UnityEngine;

namespace ThrowIO
{
	public class LobbyCharacterManager : MonoBehaviour
	{
		private static LobbyCharacterManager instance;

		[SerializeField]
		private ParticleSystem cloudsSkins;

		[SerializeField]
		private ParticleSystem cloudsWeapon;

		[SerializeField]
		private CharSkin[] playerSpawns;

		[SerializeField]
		private GameObject weaponsCamera;

		[SerializeField]
		private GameObject skinsCamera;

		/// <summary>
		/// A value of -1 means nothing has been shown yet. This makes the first onPlayerChanged
		/// spawn the model, and that first spawn emits no clouds.
		/// </summary>
		private int currentSkinId = -1;

		private int currentWeaponId = -1;

		private void Awake()
		{
			instance = this;
			onPlayerChanged();
			Core.Player.OnChanged += onPlayerChanged;
		}

		private void OnDestroy()
		{
			Core.Player.OnChanged -= onPlayerChanged;
			instance = null;
		}

		private void onPlayerChanged()
		{
			if (Core.Player.CurrentSkin != currentSkinId || Core.Player.CurrentWeapon != currentWeaponId)
			{
				// SpawnSkin runs before the cached ids are updated, so its cloud check still
				// compares against the skin that was shown before.
				SpawnSkin(Core.Player.CurrentSkin, Core.Player.CurrentWeapon, 0);
				currentSkinId = Core.Player.CurrentSkin;
				currentWeaponId = Core.Player.CurrentWeapon;
			}
		}

		/// <summary>
		/// Shows a skin preview without updating currentSkinId, so later player changes are
		/// compared against the selected skin, not the preview.
		/// </summary>
		public static void Spawn(int skinId)
		{
			if (instance != null)
			{
				instance.SpawnSkin(skinId, Core.Player.CurrentWeapon, 0);
			}
		}

		public void SpawnSkin(int skinId, int weaponId, int placeIndex)
		{
			// A placeIndex outside playerSpawns is ignored.
			if (playerSpawns.Length > placeIndex)
			{
				playerSpawns[placeIndex].SetSkin(skinId);
				playerSpawns[placeIndex].SetWeapon(weaponId);
				playerSpawns[placeIndex].SetLobby(lobby: true);
				if (skinId != currentSkinId && currentSkinId != -1)
				{
					cloudsSkins.Emit(15);
				}
			}
		}

		public static void SpawnWeaponClouds()
		{
			if (instance != null)
			{
				instance.cloudsWeapon.Emit(12);
			}
		}

		public static void SetActiveWeaponsCamera(bool active)
		{
			if (instance != null)
			{
				instance.weaponsCamera.SetActive(active);
			}
		}

		public static void SetActiveSkinsCamera(bool active)
		{
			if (instance != null)
			{
				instance.skinsCamera.SetActive(active);
			}
		}

		public static void SetActiveLobbyCharacter(bool active)
		{
			if (instance != null && instance.playerSpawns != null)
			{
				foreach (CharSkin charSkin in instance.playerSpawns)
				{
					if (charSkin != null)
					{
						charSkin.gameObject.SetActive(active);
					}
				}
			}
		}
	}
}
