/*
 * Adds the mark-to-mark (mkmk) OpenType feature to the text when TextsService asks for it, running
 * at Start if texts are loaded or deferring to TextsService's loading callback otherwise; with no
 * text assigned it does nothing.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.Utils
{
    [DisallowMultipleComponent]
    public class TextFontFeaturesHelper : MB
    {
        [SerializeField] private TMP_Text text;

        private void Start()
        {
            if (text == null) return;

            if (!TextsService.Loaded)
            {
                TextsService.AddLoadingCallback(Adjust);
                return;
            }

            Adjust();
        }

        private void Adjust()
        {
            if (TextsService.ShouldUseMarkToMarkFontFeature())
            {
                text.fontFeatures.Add(UnityEngine.TextCore.OTL_FeatureTag.mkmk);
            }
        }

        private void Reset()
        {
            this.EnsureComponent(text, out text);
        }
    }
}
