// Stand-in for Unity's UnityEngine.KeyCode: the keys the game checks, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Mouse0 = 323
    }
}
