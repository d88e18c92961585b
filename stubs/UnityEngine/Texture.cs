// Stand-in for Unity's UnityEngine.Texture: a blank texture asset.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
