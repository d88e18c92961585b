// Stand-in for Unity's UnityEngine.Animator: headless, animates nothing; the parameters set on it are dropped.
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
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
        }

        public void SetFloat(int id, float value)
        {
        }

        public void SetTrigger(int id)
        {
        }

        public void ResetTrigger(int id)
        {
        }
    }
}
