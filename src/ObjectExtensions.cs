/*
 * Lets a Unity Object be destroyed with obj.Destroy() in call chains.
 */
using UnityEngine;

namespace Rendania
{
    public static class ObjectExtensions
    {
        public static void Destroy(this Object obj) => Object.Destroy(obj);
    }
}
