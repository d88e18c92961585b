/*
 * Runs a character's fire cycle. SetWeapon builds a slot from the chosen weapon's fire rate and
 * damage. update counts the reload down and, when fire is held and the counter has run out, sends
 * a shot RPC. RpcShot then plays the throw animation and spawns bullets through the character's
 * skin. Init must run before SetWeapon, which reads the owning Character.
 */
using UnityEngine;

namespace ThrowIO
{
	public class CharWeapon : MonoBehaviour
	{
        /// <summary>
        /// Raised after Reset and after each shot, passing the current slot.
        /// </summary>
        public event OnSlotsUpdated onSlotsUpdated; 

        private Character character;
        private float reloadTimeAbilityBonus;
        private float damageAbilityBonus;

        private WeaponInSlot _chosenSlot;
        private int playerLayer;
        public WeaponInSlot chosenSlot
        {
            get { return _chosenSlot; }
            set { _chosenSlot = value; }

        }

        public void Init()
        {
            character = GetComponent<Character>();
            playerLayer = LayerMask.NameToLayer("Player");
        }

        public void Reset()
        {
            if (chosenSlot.data != null)
            {
                chosenSlot.shotDelayCounter = 0;
            }
            if (onSlotsUpdated != null) 
            {
                onSlotsUpdated(chosenSlot);
            }
        }
       

        /// <summary>
        /// For ids above zero, the local player's character takes upgraded weapon data and other
        /// characters take base data. For example, 4 shots per second gives a shotDelay of 0.25 s,
        /// and a fireSpread of 15 becomes 0.15. An id of zero or less leaves an empty slot with no
        /// data.
        /// </summary>
        public void SetWeapon(int weaponId)
        {
            WeaponData data = null;
            var slot = new WeaponInSlot();
            if (weaponId > 0)
            {
                if (character.isMine)
                {
                    data = Core.Player.WeaponUpgrades.GetWeaponWithUpgrades(weaponId);
                }
                else
                {
                    data = Core.WeaponsData.GetWeapon(weaponId);
                }
                slot.data = data;
                slot.view = Core.WeaponsData.GetView(weaponId);
                slot.shotDelay = 1f / data.shotsPerSecond;
                slot.shotDelayCounter = 0f;
                slot.fireSpread = data.fireSpread / 100f;
                slot.damage = data.damage;
                slot.distance = Core.WeaponsData.baseBulletTravelDistance;
            }
            chosenSlot = slot;
        }

        /// <summary>
        /// Expects a slot from SetWeapon. The counter only drops while it is positive, so it can
        /// end slightly below zero. Reload progress for the local player is 1 minus counter over
        /// shotDelay; for example, 0.1 left of 0.25 shows 0.6.
        /// </summary>
        public void update(float deltaTime)
        {
            if (chosenSlot.shotDelayCounter > 0)
            {
                chosenSlot.shotDelayCounter -= deltaTime;
            }
           
            if (character.isMine)
            {
                Core.UI.battle.SetReloadProgress(1- chosenSlot.shotDelayCounter / chosenSlot.shotDelay);
            }
            if (character.input.Fire && chosenSlot.shotDelayCounter <= 0)
            {
                // PhotonTargets.All runs RpcShot on this client too, so the shooter's own bullets
                // come through the same path as everyone else's.
                character.photonView.RPC("RpcShot",PhotonTargets.All, new object[0]);
                // Restarting the counter here blocks the next shot for a full shotDelay.
                chosenSlot.shotDelayCounter = chosenSlot.shotDelay;
                Core.Audio.PlayWorldAudio(chosenSlot.view.shotAudio, character.t.position);
                if (character.isMine)
                {
                    Core.Achivements.AddThrow();
                    Core.Quests.Trigger(QuestType.q_make_n_throws, 1);
                }
                if (onSlotsUpdated != null)
                {
                    onSlotsUpdated(chosenSlot);
                }
            }
        }

        public void ResetShotDelay()
        {
            chosenSlot.shotDelayCounter = 0;
        }

        public void CallHitNet(Character target)
        {
            // Damage is narrowed to short for the hit call and sent with the weapon's two poison
            // flags.
            character.ApplyHit(target.photonView.viewID, (short)chosenSlot.damage, chosenSlot.data.HasPoisonAbility, chosenSlot.data.HasCandyPoisonAbility, false);
        }

        [PunRPC]
        private void RpcShot()
        {
            spawnEffects();
        }

        private void spawnEffects()
        {
            character.skin.SetThrow();
            character.skin.SpawnBullet(chosenSlot, character);
        }

        
    }

}
