/*
 * Whenever the Resolution preference emits, sets the AspectRatioFitter's ratio from the current
 * screen size; the subscription starts in Start and is disposed with this component.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Utils
{
    public class ScreenAspectRatioHelper : MB
    {
        [SerializeField] private UnityEngine.UI.AspectRatioFitter fitter;

        private void Start()
        {
            ClientPrefsService.Resolution.Subscribe(_ => Adjust()).AddTo(this);
        }

        private void Adjust()
        {
            // Reads the live Screen size, not the emitted value; 1920x1080 gives about 1.78.
            fitter.aspectRatio = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(fitter, out fitter);
        }
    }
}
