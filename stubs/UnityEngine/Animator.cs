// Stand-in for Unity's UnityEngine.Animator: headless, animates nothing; keeps the parameters set on it by hash.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly HashSet<int> triggers = new HashSet<int>();

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        // A stable hash of the name: the CRC-32 of its UTF-8 bytes, as an int.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return unchecked((int)~crc);
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public void SetTrigger(int id)
        {
            triggers.Add(id);
        }

        public void ResetTrigger(int id)
        {
            triggers.Remove(id);
        }

        internal bool GetBool(int id)
        {
            bool value;
            return bools.TryGetValue(id, out value) && value;
        }

        internal float GetFloat(int id)
        {
            float value;
            return floats.TryGetValue(id, out value) ? value : 0f;
        }

        internal bool IsTriggerSet(int id)
        {
            return triggers.Contains(id);
        }
    }
}
