// The start (host/): the pointer moved onto an object and left there (the "hover" line), as the engine's event system
// and mouse see it, so that a tooltip that shows on the pointer's enter stays shown until the pointer leaves.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

namespace Rendania.Host
{
    public static partial class Program
    {
        // the UI object that the pointer is over since the last hover
        static GameObject hovered;

        // "x y z": the mouse put over that point of the world through the main camera, for a frame, with no button pressed;
        // "<object>": the pointer's enter sent to the nearest object, from that one up, that handles it; either way the
        // object hovered before gets the pointer's exit
        static void Hover(string name)
        {
            if (hovered != null) ExecuteEvents.Execute(hovered, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            hovered = null;
            var xyz = name.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (xyz.Length == 3 && xyz.All(n => float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
            {
                if (Camera.main == null)
                {
                    Console.WriteLine("No camera to point with.");
                    return;
                }
                var p = xyz.Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                var point = Camera.main.WorldToScreenPoint(new Vector3(p[0], p[1], p[2]));
                InputState.Change(Mouse.current.position, new Vector2(point.x, point.y));
                Engine.Frame();
                return;
            }
            var target = Target(name, out _);
            if (target == null)
            {
                Console.WriteLine($"Nothing named {name} is active.");
                return;
            }
            hovered = Handler<IPointerEnterHandler>(target) ?? target;
            ExecuteEvents.Execute(hovered, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }
    }
}
