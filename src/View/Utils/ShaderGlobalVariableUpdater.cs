/*
 * Publishes Time.unscaledTime as a global shader float each frame, unaffected by timeScale or
 * pausing.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class ShaderGlobalVariableUpdater : MonoBehaviour
    {
        private const string UnscaledTimeKey = "EG_UNSCALED_TIME";

        private void Update()
        {
            Shader.SetGlobalFloat(UnscaledTimeKey, Time.unscaledTime);
        }
    }
}
