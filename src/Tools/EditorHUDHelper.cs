/*
 * An empty MonoBehaviour that declares no fields or methods.
 */
using UnityEngine;

namespace Rendania.Tools
{
    public class EditorHUDHelper : MonoBehaviour
    {
    }
}
