/*
 * Holds a sprite atlas reference and a list of objects; it declares no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.U2D;

namespace Rendania.Tools
{
    public class EditorHUDGraphicsFinder : MonoBehaviour
    {
        [SerializeField] private SpriteAtlas atlas;
        [SerializeField] private GameObject[] toCheck;
    }
}
