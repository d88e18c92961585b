// Stand-in for Unity's UnityEngine.Font: a blank font asset.
namespace UnityEngine
{
    public sealed class Font : Object
    {
    }
}
