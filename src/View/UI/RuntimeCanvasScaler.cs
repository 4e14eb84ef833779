/*
 * Scales the canvas by a user UI size preference and records the resulting canvas rectangle size
 * in CanvasScale.Resolution. The reference resolution captured at Start is divided by the
 * preference whenever the UI size or the resolution setting changes, or a once-per-second check
 * sees the screen size differ from the last recorded one. The rectangle is read later in a delayed
 * task, and an isDirty flag ensures only one such task runs at a time.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class RuntimeCanvasScaler : MB
    {
        [SerializeField] private CanvasScaler canvasScaler;

        /// <summary>
        /// Captured once in Start, so each adjustment divides the original value and sizes never
        /// compound.
        /// </summary>
        private Vector2 initialReferenceResolution;
        private int lastAdjustScreenWidth;
        private int lastAdjustScreenHeight;
        private bool isDirty;

        private void Start()
        {
            SaveReferenceResolution();
            PrepareForChanges();
        }

        private void SaveReferenceResolution()
        {
            initialReferenceResolution = canvasScaler.referenceResolution;
        }

        private void PrepareForChanges()
        {
            ClientPrefsService.UISize.Subscribe(AdjustSize).AddTo(this);
            // Skips the value held at subscription, so only later resolution changes trigger an
            // adjustment; UISize above handles the initial one.
            ClientPrefsService.Resolution.SkipLatestValueOnSubscribe().Subscribe(AdjustSize).AddTo(this);
            // The recorded width and height start at 0, so the first check sees a change on any
            // real screen.
            RXService.Interval(1f, false)
                     .Where(HasExternalResolutionChanged)
                     .Subscribe(AdjustSize).AddTo(this);
        }

        private void AdjustSize() => AdjustSize(ClientPrefsService.UISize.Value);

        private void AdjustSize(float size)
        {
            // A size of 1.25 turns a 1920x1080 reference into 1536x864; a smaller reference makes
            // a scale-with-screen-size canvas draw elements larger.
            canvasScaler.referenceResolution = initialReferenceResolution / size;
            // The reference resolution is applied on every call, but further calls while a read is
            // pending start no second task.
            if (!isDirty)
            {
                isDirty = true;
                AdjustRefResolution().Forget();
            }
        }

        private async UniTaskVoid AdjustRefResolution()
        {
            await Tasks.DelayFrame(5, GetDestroyToken());

            // Read after the delay rather than right away, once the new reference resolution is
            // reflected in the rectangle.
            CanvasScale.Resolution = canvasScaler.GetRectTransform().rect.size;
            isDirty = false;
            // Recording the screen size here is what the interval check compares against, stopping
            // it from firing again for the same size.
            lastAdjustScreenHeight = Screen.height;
            lastAdjustScreenWidth = Screen.width;
        }

        private bool HasExternalResolutionChanged()
        {
            return lastAdjustScreenWidth != Screen.width || lastAdjustScreenHeight != Screen.height;
        }

        private void UpdateResolution(Vector2 res)
        {
            CanvasScale.Resolution = res;
        }

        private Vector2 GetRes()
        {
            return CanvasScale.Resolution;
        }

        private void Reset()
        {
            this.EnsureComponent(canvasScaler, out canvasScaler);
        }
    }
}
