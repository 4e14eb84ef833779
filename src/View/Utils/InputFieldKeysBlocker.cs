/*
 * Locks the input service while a TextMeshPro input field is selected. It releases the lock when
 * editing ends, on deselect or submit, and when the component is disabled. On locking it also asks
 * the platform service to show an on-screen keyboard, placed at a fixed position or on the half of
 * the screen opposite the field.
 */
using TMPro;
using UnityEngine;
using Rendania.Services;

namespace Rendania.View.Utils
{
    public class InputFieldKeysBlocker : MB
    {

        [Header("External Keyboard Settings")]
        [SerializeField] ExternalKeyboardType keyboardType = ExternalKeyboardType.OneLine;
        [SerializeField] ExternalKeyboardPosition keyboardPosition = ExternalKeyboardPosition.Top;

        // Required refs
        [SerializeField] TMP_InputField input;

        void Start()
        {
            PrepareForInput();
        }

        void PrepareForInput()
        {
            input.onEndEdit.AddListener(ReleaseInput);
            input.onSelect.AddListener(LockInput);
            input.onDeselect.AddListener(ReleaseInput);
            input.onSubmit.AddListener(ReleaseInput);
        }

        void LockInput(string text, int arg1, int arg2) => LockInput(text);

        void LockInput(string text)
        {
            // The HasLock guard keeps a repeated select from locking twice or reopening the
            // keyboard.
            if (InputService.HasLock(this)) return;

            if (DebugModes.DeepLogs) Log.Info("[DEV] LOCK INPUT");
            InputService.LockInput(this);
            ShowKeyboard();
        }

        [SerializeField] bool overridePosition;

        void ShowKeyboard() => PlatformService.ShowInputKeyboard(keyboardType, GetPosition());

        ExternalKeyboardPosition GetPosition()
        {
            if (overridePosition) return keyboardPosition;

            // Example: screen height 1080 and field at y 800 in overlay-camera screen space is
            // above 540, so the keyboard goes to the bottom.
            var inputScreenPos = BlackboardService.OverlayCamera.Value.WorldToScreenPoint(input.transform.position);
            return inputScreenPos.y > Screen.height / 2f
                ? ExternalKeyboardPosition.Bottom
                : ExternalKeyboardPosition.Top;
        }

        void ReleaseInput(string text)
        {
            if (DebugModes.DeepLogs) Log.Info("[DEV] RELEASE INPUT");
            InputService.ReleaseInput(this);
        }

        void OnDisable()
        {
            // Releases on disable so the lock does not outlive a hidden field.
            ReleaseInput(null);
        }

        void Reset()
        {
            this.EnsureComponent(input, out input);
        }
    }

}
