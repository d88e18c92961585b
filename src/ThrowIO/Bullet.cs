/*
 * Drives a pooled thrown projectile. While enabled, it subscribes to GlobalEvents.onUpdateDelta.
 * Throw resets per-flight state and sets the rigidbody velocity. Each tick adds up the distance
 * travelled and returns the bullet to the pool past its range. An obstacle trigger freezes it for
 * up to four seconds. A trigger with another live character calls playerHit, which plays audio and
 * blood, may spawn gift bullets, and reports the hit through the owner's weapon.
 */
using UnityEngine;

namespace ThrowIO
{
    public class Bullet : MonoBehaviour
    {
        /// <summary>
        /// When true, the pivot spins around local Y, but only after the view has rotated back to
        /// its base pose.
        /// </summary>
        [SerializeField] bool Rotating = false;

        TrailRenderer[] trails;
        Transform bulletView;
        Renderer viewRenderer;
        Transform pivot;
        Transform t;
        Rigidbody rb;

        float baseScale;
        Quaternion baseRotation;
        Vector3 basePosition;
        float maxDistance;
        float distanceCounter;
        Vector3 prevPosition;

        Character owner;
        int weaponId;
        WeaponView weaponView;
        WeaponData weaponData;
        Character dontTouchThisCharacter;

        bool rotatingToBase;
        bool stop;
        float returnTimer;
        float rotationSpeed;

        public bool IsStoped { get { return stop; } }

        /// <summary>
        /// Expects child 0 to be the pivot and the pivot's child 0 to be the rendered view. The
        /// view's base local pose is captured here so each throw can start the view at the
        /// thrower's pose and ease it back. Only the x scale is kept.
        /// </summary>
        void Awake()
        {
            trails = GetComponentsInChildren<TrailRenderer>();
            rb = GetComponent<Rigidbody>();

            pivot = transform.GetChild(0);
            bulletView = pivot.GetChild(0);
            viewRenderer = bulletView.GetComponent<Renderer>();
            t = transform;

            baseRotation = bulletView.localRotation;
            basePosition = bulletView.localPosition;
            baseScale = bulletView.localScale.x;
        }

        void OnEnable()
        {
            // Subscribing on enable and unsubscribing on disable means pooled, inactive bullets
            // receive no ticks.
            GlobalEvents.onUpdateDelta += onUpdateDelta;
        }

        void OnDisable()
        {
            GlobalEvents.onUpdateDelta -= onUpdateDelta;
            // Owner is null until the first Throw, so a bullet disabled before it was ever thrown
            // skips the callback.
            if (owner != null) owner.skin.onBulletDestroyed(this);
        }

        public void DestroyBullet()
        {
            Core.ReturnToPool(gameObject);
            setActiveTrails(false);
        }

        void setActiveTrails(bool active)
        {
            foreach (TrailRenderer trail in trails)
            {
                // Clear drops old trail points so a reused bullet draws no streak from its
                // previous spot.
                trail.Clear();
                trail.enabled = active;
            }
        }

        void onUpdateDelta(float deltaTime)
        {
            updateBullet(deltaTime);
        }

        void updateBullet(float deltaTime)
        {
            if (!GameCore.IsHere)
            {
                Core.ReturnToPool(gameObject);
            }

            // A stopped bullet is held at zero velocity. It returns to the pool when the 4-second
            // timer runs out or no camera renders it any more.
            if (stop)
            {
                returnTimer -= deltaTime;
                rb.velocity = Vector3.zero;

                if (returnTimer < 0f || !viewRenderer.isVisible)
                {
                    Core.ReturnToPool(gameObject);
                }
                return;
            }

            // Sums the path walked frame by frame, not the straight line from the start. For
            // example, a range of 10 with a distance factor of 1.5 gives 15 units.
            distanceCounter += Vector3.Distance(prevPosition, t.position);
            prevPosition = t.position;

            if (distanceCounter > maxDistance)
            {
                Core.ReturnToPool(gameObject);
            }

            // The view turns back toward its base rotation at rotationSpeed degrees per second and
            // slides back to its base offset at 10 units per second.
            bulletView.localRotation = Quaternion.RotateTowards(bulletView.localRotation, baseRotation, deltaTime * rotationSpeed);
            bulletView.localPosition = Vector3.MoveTowards(bulletView.localPosition, basePosition, deltaTime * 10f);

            // Unity's Quaternion equality is approximate, so this flag clears once the view is
            // near enough to its base rotation.
            if (bulletView.localRotation == baseRotation && rotatingToBase) rotatingToBase = false;

            if (!rotatingToBase && Rotating) pivot.Rotate(new Vector3(0f, -rotationSpeed, 0f) * deltaTime, Space.Self);
        }

        /// <summary>
        /// Resets every per-flight field so a pooled instance can be reused. Hits skip both the
        /// owner and dontTouchThisCharacter.
        /// </summary>
        public void Throw(Vector3 direction, Vector3 startPosition, Quaternion startRotation, float maxDistance, Character owner, int weaponId, Character dontTouchThisCharacter)
        {
            this.dontTouchThisCharacter = dontTouchThisCharacter;

            // Trails stay off while the view snaps to its start pose and are turned back on at the
            // end.
            setActiveTrails(false);

            this.owner = owner;
            this.weaponId = weaponId;

            weaponView = Core.WeaponsData.GetView(weaponId);
            weaponData = Core.WeaponsData.GetWeapon(weaponId);

            rotationSpeed = weaponData.rotationSpeed;
            pivot.localRotation = Quaternion.identity;
            t.rotation = Quaternion.LookRotation(direction);

            // Non-bot owners throw 1.4 times faster; with BulletSpeed 10 and a factor of 1, a
            // bot's bullet moves at 10 and a player's at 14.
            float speedFactor = 1f;
            if (!owner.isBot) speedFactor = 1.4f;

            rb.velocity = t.forward * owner.BulletSpeed * weaponData.SpeedBonusAbilityFactor * speedFactor;

            // Only the view moves to the start pose here; the root transform keeps its position,
            // which also seeds prevPosition.
            bulletView.position = startPosition;
            bulletView.rotation = startRotation;

            float scale = owner.scaleFactor * baseScale;
            bulletView.localScale = new Vector3(scale, scale, scale);

            this.maxDistance = maxDistance * weaponData.DistanceBonusAbilityFactor;
            distanceCounter = 0f;
            prevPosition = t.position;

            stop = false;
            rotatingToBase = true;
            setActiveTrails(true);
        }

        void OnTriggerEnter(Collider other)
        {
            if (stop) return;

            Character otherCharacter = other.GetComponent<Character>();

            // Obstacles stop the bullet only after 0.25 units of travel, so one overlapping the
            // launch point does not stop it at once.
            if (other.gameObject.layer == LayerMask.NameToLayer("Obstacles"))
            {
                if (distanceCounter > 0.25f)
                {
                    stop = true;
                    returnTimer = 4f;
                    Core.Audio.PlayWorldAudio(weaponView.hitGroundAudio, t.position);
                }
            }
            else if (other.tag == "Player" && otherCharacter != owner &&
                    !otherCharacter.isDead && otherCharacter != dontTouchThisCharacter)
            {
                playerHit(otherCharacter);
            }
        }

        /// <summary>
        /// Catches an obstacle the bullet was already inside when Enter fired below the 0.25
        /// threshold, once travel passes it.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            if (stop) return;

            if (other.gameObject.layer == LayerMask.NameToLayer("Obstacles") && distanceCounter > 0.25f)
            {
                stop = true;
                returnTimer = 4f;
                Core.Audio.PlayWorldAudio(weaponView.hitGroundAudio, t.position);
            }
        }

        /// <summary>
        /// Poison sounds play only when the target's health is above 1. With HasNoDestroyAbility
        /// the bullet stays active and can hit more characters. The hit is reported and the shot
        /// delay reset after the pool return.
        /// </summary>
        void playerHit(Character character)
        {
            if (weaponData.HasPoisonAbility && character.health > 1)
            {
                Core.Audio.PlayWorldAudio(Core.GameSettings.Audio.PoisonHit, t.position);
            }

            if (weaponData.HasCandyPoisonAbility && character.health > 1)
            {
                Core.Audio.PlayWorldAudio(Core.GameSettings.Audio.CandyPoisonHit, t.position);
            }

            if (weaponData.HasGiftToEveryoneAbility)
            {
                owner.skin.SpawnGiftBullets(owner.weapon.chosenSlot, owner, character.t.position, character);
            }

            Core.Audio.PlayWorldAudio(weaponView.hitBodyAudio, t.position);
            GameCore.Blood.Emit(character.t.position + new Vector3(0f, 0.2f, 0f), t.eulerAngles);

            if (!weaponData.HasNoDestroyAbility) Core.ReturnToPool(gameObject);

            owner.weapon.CallHitNet(character);
            owner.weapon.ResetShotDelay();
        }
    }
}
