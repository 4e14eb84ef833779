/*
 * Replaces dropdown option labels with localized texts, keys matched to options by index. A static
 * flag shared by every instance records that the text service has loaded, so later instances
 * localize immediately in Awake instead of waiting for the loading callback.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.Utils
{
    [DisallowMultipleComponent]
    public class LocalizationDropdown : MB
    {
        [SerializeField] TMP_Dropdown dropdown;
        [SerializeField] string[] keys;

        static bool textServiceReady = false;

        void Awake()
        {
            if (textServiceReady)
            {
                SetText();
                return;
            }
            TextsService.AddLoadingCallback(ServiceReady);
        }

        void ServiceReady()
        {
            textServiceReady = true;
            SetText();
        }

        void SetText()
        {
            // A mismatch logs an error and leaves every label untranslated rather than translating
            // only part of them.
            if (dropdown.options.Count != keys.Length)
            {
                LogError($"Can't localize dropdown: {dropdown.options.Count} vs keys {keys.Length}");
                return;
            }
            for(var i = 0; i < keys.Length; i++)
            {
                dropdown.options[i].text = GetText(keys[i]);
            }
            // Refreshes the caption so the currently selected option also shows its new label.
            dropdown.RefreshShownValue();
        }

        void Reset()
        {
            this.EnsureComponent(dropdown, out dropdown);
        }
    }
}
