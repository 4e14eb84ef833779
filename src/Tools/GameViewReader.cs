using UnityEngine;

namespace Rendania.Tools
{
    public static class GameViewReader
    {
        /// <summary>
        /// Returns the maximum resolution of Game View
        /// </summary>
        public static Vector2 GetMainGameViewSize()
        {
            return new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        }
    }
}
