/*
 * Drives a character's visible body: it swaps pooled skin and weapon models, forwards state to the
 * animator, and spawns pooled bullets in the pattern set by the weapon's bullet type. Init must
 * run first to create the bullet list. SetSkin then finds the animator, weapon pivot and renderer
 * inside the new model, and SetWeapon parents the weapon model to that pivot. A shot runs from
 * SpawnBullet through a delayed coroutine to spawnBullet, which tracks each bullet in
 * spawnedBullets. The coroutine also hides the weapon model until the owner's slot has almost
 * reloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
	public class CharSkin : MonoBehaviour
	{
        private Animator _animator;
        /// <summary>
        /// Reads the current skin's id, so SetSkin must have run first.
        /// </summary>
        public int SkinId { get { return skinData.id; } }

        private float speedZ;
        private float speedX;
        private SkinData skinData;

        /// <summary>
        /// Pooled instances owned by this component. SetSkin and SetWeapon return the previous one
        /// to the pool before taking a new one.
        /// </summary>
        private GameObject skinView;
        private GameObject weaponView;

        private WeaponPivot weaponPivot;
        private WeaponView weaponViewData;

        private Renderer rend;

        /// <summary>
        /// Set by SetSkin. UpdateRun and SetThrow do nothing until then, while the other animator
        /// calls have no such guard.
        /// </summary>
        private bool initialized;
        private Transform t;
        private bool isRunning;
        

        /// <summary>
        /// True when no camera renders the renderer found in SetSkin. Before SetSkin that renderer
        /// is unset.
        /// </summary>
        public bool IsOffScreen 
        {
            get
            {
                return !rend.isVisible;
            }
        }

        private void Awake()
        {
            // Cached transform; spawnBulletWithDelay aims and places every bullet from it.
            t = transform;
        }

        /// <summary>
        /// Clears initialized so that animation calls wait for the next SetSkin. Also starts a
        /// fresh bullet list, which drops any earlier tracking.
        /// </summary>
        public void Init()
        {
            cameraTarget = transform.Find("CameraTarget");
            initialized = false;
            spawnedBullets = new List<Bullet>();
        }
        public Transform cameraTarget { get; private set; }

        public void SetSpeedFactor(float val)
        {
            _animator.SetFloat(AnimHashes.SpeedFactor_f, val);
        }

        public void SetActive(bool active)
        {
            skinView.SetActive(active);
            weaponView.SetActive(active);
        }

        /// <summary>
        /// Places the new model at this object's origin with no rotation and unit scale. It then
        /// re-reads the animator, pivot and renderer, because the ones found earlier belonged to
        /// the old model.
        /// </summary>
        public void SetSkin(int id)
        {
            if (skinView != null)
            {
                Core.ReturnToPool(skinView);
                skinView = null;
            }
            skinData = Core.GameData.GetSkin(id);
            skinView = Core.GetFromPool(skinData.prefab.name);
            skinView.transform.SetParent(transform);
            skinView.transform.localPosition = Vector3.zero;
            skinView.transform.localEulerAngles = Vector3.zero;
            skinView.transform.localScale = Vector3.one;
            _animator = GetComponentInChildren<Animator>(true);
            // Keeps the animator's state when the model is deactivated, as SetActive(false) does,
            // so the run, death and lobby flags survive a hide.
            _animator.keepAnimatorControllerStateOnDisable = true;
            weaponPivot = GetComponentInChildren<WeaponPivot>(true);
            // The true arguments here and above let the searches reach inactive children, so the
            // animator, pivot and rend are found while the look is hidden.
            rend = GetComponentInChildren<Renderer>(true);
            initialized = true;
        }

        public void SetDeath(bool isDead)
        {
            _animator.SetBool(AnimHashes.Dead_b, isDead);
        }

        public void SetVictory()
        {
            _animator.SetTrigger(AnimHashes.Victory_t);
        }

        /// <summary>
        /// Needs weaponPivot from SetSkin. When the view data has no prefab, the method logs and
        /// returns with no weapon model, because the old one has already gone back to the pool.
        /// </summary>
        public void SetWeapon(int id)
        {
            if (weaponView != null)
            {
                Core.ReturnToPool(weaponView);
                weaponView = null;
            }

            weaponViewData = Core.WeaponsData.GetView(id);
            if(weaponViewData.prefab == null)
            {
                Debug.LogError("Weapon view data is null");
                return;
            }
            weaponView = Core.GetFromPool(weaponViewData.prefab.name);
            
            // Parents the weapon to the pivot using the default pose; SetLobby switches between
            // this pose and the lobby pose.
            weaponView.transform.SetParent(weaponPivot.transform);
            weaponView.transform.localPosition = weaponViewData.defPosition;
            weaponView.transform.localEulerAngles = weaponViewData.defRotation;
            weaponView.transform.localScale = weaponViewData.defScale;

            initializeWeaponEffects();
        }
         
        public void UpdateRun(bool run)
        {
            if (!initialized)
            {
                return;
            }
            // Writes the animator only on a change, so repeated calls with the same value leave it
            // alone.
            if(isRunning != run)
            {
                isRunning = run;
                _animator.SetBool(AnimHashes.Run_b, isRunning);
            }
        }

        public void SetThrow()
        {
            if (!initialized) 
            {
                return;
            }
            _animator.ResetTrigger(AnimHashes.Throw_t);
            _animator.SetTrigger(AnimHashes.Throw_t);
        }

        /// <summary>
        /// Also clears running and death. isRunning is reset to match; otherwise a later
        /// UpdateRun(true) would see no change and leave the animator still. Needs a weapon model
        /// from SetWeapon.
        /// </summary>
        public void SetLobby(bool lobby)
        {
            _animator.SetBool(AnimHashes.Lobby_b, lobby);
            _animator.SetBool(AnimHashes.Run_b, false);
            isRunning = false;
            SetDeath(false);
            weaponView.transform.localPosition = lobby ? weaponViewData.lobbyPosition : weaponViewData.defPosition;
            weaponView.transform.localEulerAngles = lobby ? weaponViewData.lobbyRotation : weaponViewData.defRotation;
        }

        private void initializeWeaponEffects()
        {
            if (projectiles == null)
            {
                projectiles = new List<Projectile>(20);
            }
            if(impacts == null)
            {
                impacts = new List<Impact>(20);
            }
        }

        public void MuzzleEffect()
        {
            if (!muzzleFlash)
            {
                return;
            }
            if (muzzleFlash.isPlaying)
            {
                muzzleFlash.Stop(true);
            }
            muzzleFlash.Play(true);
        }

        private List<Projectile> projectiles;
        private List<Impact> impacts;
        private ParticleSystem muzzleFlash;
        public List<Bullet> spawnedBullets;

        /// <summary>
        /// One instance shared by every shot coroutine, so each shot waits 0.075 seconds before its
        /// bullets appear.
        /// </summary>
        private WaitForSeconds bulletDelay = new WaitForSeconds(0.075f);
        public void SpawnBullet(WeaponInSlot weaponSlot, Character owner)
        {
           StartCoroutine(spawnBulletWithDelay(weaponSlot, owner));
        }

        /// <summary>
        /// Fires four bullets at once along the world axes, not along the character's facing. All
        /// of them start and are drawn at fromPosition, and dontTouchThisCharacter is passed to
        /// each so they leave that character alone.
        /// </summary>
        public void SpawnGiftBullets(WeaponInSlot weaponSlot, Character owner, Vector3 fromPosition, Character dontTouchThisCharacter)
        {
            spawnBullet(Vector3.right, fromPosition, fromPosition, weaponSlot, owner, dontTouchThisCharacter);
            spawnBullet(Vector3.left, fromPosition, fromPosition, weaponSlot, owner, dontTouchThisCharacter);
            spawnBullet(Vector3.forward, fromPosition, fromPosition, weaponSlot, owner, dontTouchThisCharacter);
            spawnBullet(Vector3.back, fromPosition, fromPosition, weaponSlot, owner, dontTouchThisCharacter);
        }

        /// <summary>
        /// Removes a bullet from the tracking list that DestroyBullets walks.
        /// </summary>
        public void onBulletDestroyed(Bullet bullet)
        {
            spawnedBullets.Remove(bullet);
        }

        /// <summary>
        /// Walks from the end, so an entry removed from spawnedBullets during the loop cannot shift
        /// an unvisited entry into a visited index. Bullets that have already stopped are skipped.
        /// </summary>
        public void DestroyBullets()
        {
            for (int i = spawnedBullets.Count - 1; i >= 0; i--)
            {
                if (!spawnedBullets[i].IsStoped)
                {
                    spawnedBullets[i].DestroyBullet();
                }
            }
        }

        private IEnumerator spawnBulletWithDelay(WeaponInSlot weaponSlot, Character owner)
        {
            yield return bulletDelay;
            // If the owner died during the delay, the shot is dropped and the weapon model stays
            // visible.
            if (owner.isDead)
            {
                yield break;
            }
            // Each bullet is placed at a start point taken from the character's transform. The
            // weapon model's position is passed to Throw separately as the view start.
            var bulletType = weaponSlot.data.specialBullet;
            Vector3 rightStart;
            Vector3 leftStart;
            Vector3 left;
            Vector3 forward;
            Vector3 back;
            Vector3 right;

            Vector3 forward1, forward2, forward3;

            switch (bulletType)
            {
                case BulletType.None:
                    spawnBullet(t.forward, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    break;
                // Two parallel bullets, each 0.35 units to one side of the character along its
                // right axis.
                case BulletType.DoubleTogether:
                    rightStart = t.position + t.right * 0.35f;
                    leftStart = t.position - t.right * 0.35f;
                    spawnBullet(t.forward, rightStart, weaponView.transform.position, weaponSlot, owner, null);
                    spawnBullet(t.forward, leftStart, weaponView.transform.position, weaponSlot, owner, null);
                    break;
                // Fires one bullet now and a second 0.2 seconds later if the owner is still alive.
                // The second bullet uses the character's pose at that moment, so turning in
                // between changes its aim.
                case BulletType.DoubleOneByOne:
                    spawnBullet(t.forward, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    Core.WaitBefore(0.2f, () =>
                    {
                        if (owner != null && !owner.isDead)
                            spawnBullet(t.forward, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    });
                    break;
                // A centre bullet plus two tilted by 0.3 of the right axis and normalized. That
                // puts each about 16.7 degrees to one side, since atan(0.3) is about 16.7°.
                case BulletType.TrippleCone:
                    forward1 = t.forward;
                    forward2 = (t.forward + t.right * 0.3f).normalized;
                    forward3 = (t.forward - t.right * 0.3f).normalized;
                    spawnBullet(forward1, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    spawnBullet(forward2, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    spawnBullet(forward3, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    break;
                // Fires four bullets, forward, right, left and back, relative to the character.
                case BulletType.TrippleRightLeft:
                    forward = t.forward;
                    right = t.right;
                    left = t.right * -1f;
                    back = t.forward * -1f;
                    spawnBullet(forward, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    spawnBullet(right, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    spawnBullet(left, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    spawnBullet(back, t.position, weaponView.transform.position, weaponSlot, owner, null);
                    break;
                // Any other bullet type spawns nothing, but the weapon model is still hidden
                // below.
                default:
                    break;
            }
            // Hides the held weapon until the chosen slot's shotDelayCounter, which
            // CharWeapon.update counts down, is at or under 0.1 seconds. The loop checks once per
            // frame.
            weaponView.SetActive(false);
            while (owner.weapon.chosenSlot.shotDelayCounter > 0.1f)
            {
                yield return null;
            }
            weaponView.SetActive(true);
        }

        /// <summary>
        /// Takes a bullet from the pool named after the current weapon view's bullet prefab, so
        /// SetWeapon must have set view data. Throw receives the weapon model's rotation, the
        /// slot's travel distance and the weapon id. The bullet is then tracked in spawnedBullets.
        /// </summary>
        private void spawnBullet(Vector3 direction, Vector3 startPosition, Vector3 viewStartPosition, WeaponInSlot weaponSlot, Character owner, Character dontTouchThisCharacter)
        {
            var bullet = Core.GetFromPool<Bullet>(weaponViewData.bulletPrefab.name);
            bullet.gameObject.SetActive(true);
            bullet.transform.position = startPosition;
            bullet.Throw(direction, viewStartPosition, weaponView.transform.rotation, weaponSlot.distance, owner, weaponSlot.data.id, dontTouchThisCharacter);
            spawnedBullets.Add(bullet);
        }
    }
}
