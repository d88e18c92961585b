// Stand-in for Unity's UnityEngine.Sprite: a blank sprite asset.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
