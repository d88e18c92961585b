/*
 * Runtime state of an equipped weapon: its data and view, its current shot stats and a shot delay
 * counter. The weapon counts as in hand once the counter is zero or below.
 */
namespace ThrowIO
{
    public class WeaponInSlot
    {
        public WeaponData data;
        public WeaponView view;

        public float shotDelay;
        public float shotDelayCounter;

        public bool hasWeaponInHands { get => shotDelayCounter <= 0; }

        public float damage;
        public float fireSpread;
        public float distance;
    }
}
