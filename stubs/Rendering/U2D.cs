// Stand-in for the engine's sprite atlases (UnityEngine.U2D): a plain asset holder; art is not shipped.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }
}
