/*
 * Replaces justified alignment with the fallback alignment when TextsService reports custom line
 * breaks, then asks the optional text sizer to rebuild for the new layout. It runs at Start if
 * texts are loaded, otherwise through TextsService's loading callback. Texts that are not
 * justified, and a missing text reference, are left untouched.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.Utils
{
    [DisallowMultipleComponent]
    public class TextJustificationHelper : MB
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] private HorizontalAlignmentOptions fallback = HorizontalAlignmentOptions.Left;
        [Header("Optional")]
        [SerializeField] private BaseTextSizer textSizer;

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
            if (!TextsService.ShouldUseCustomLineBreaks()) return;
            if (!IsJustified()) return;

            text.horizontalAlignment = fallback;

            if (textSizer != null)
            {
                textSizer.ForceRebuild();
            }
        }

        private bool IsJustified()
        {
            return text.horizontalAlignment == HorizontalAlignmentOptions.Justified;
        }

        private void Reset()
        {
            this.EnsureComponent(text, out text);
            this.EnsureComponent(textSizer, out textSizer);
        }
    }
}
