// Stand-in for Mesh Baker's DigitalOpus.MB.Core.ShaderTextureProperty: only named as a parameter type by src/DigitalOpus.
namespace DigitalOpus.MB.Core
{
    public class ShaderTextureProperty
    {
    }
}
