using UnityEngine;
using UnityEngine.VFX;

namespace Rendania.View.Options
{
    /// <summary>
    /// Chooses once in Awake between VFX Graph content and fallback content according to the
    /// complex effects option; later option changes are not applied.
    /// </summary>
    public class VFXGraphObject : MB
    {
        [SerializeField] GameObject vfxGraphContent;
        [SerializeField] GameObject fallbackContent;

        void Awake()
        {
            // Without fallback content the VFX content is only switched outside debug mode's
            // exception, so it keeps its authored state.
            if (fallbackContent != null || IsDebugMode)
                vfxGraphContent.SetActive(ClientPrefsService.ComplexEffects.Value);

            if (fallbackContent != null)
                fallbackContent.SetActive(!ClientPrefsService.ComplexEffects.Value);
        }

        void Reset()
        {
            EnsureComponent(vfxGraphContent, out vfxGraphContent, "VFXGraph");
            EnsureComponent(fallbackContent, out fallbackContent, "Fallback");

            // Fallback starts hidden in the editor so the prefab shows the VFX Graph version.
            if (fallbackContent != null)
                fallbackContent.SetActive(false);
        }
    }
}
