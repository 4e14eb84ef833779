/*
 * Moves this object to the mouse position reported by the input service on every frame.
 */
using UnityEngine;

namespace Rendania.Tools.Recording
{
    public class UIPointer : MB
    {
        void Update()
        {
            transform.position = MB.InputService.MousePosition;
        }
    }
}
