/*
 * Moves this element's anchored Y to one of two serialized positions: narrowScreensYPos when the
 * device reports a narrow screen and regularYPos otherwise. The choice is made again every time
 * the resolution preference emits.
 */
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class NarrowScreenUIPositioner : MB
    {
        [Header("Positions")]
        [SerializeField] float regularYPos = -20f;
        [SerializeField] float narrowScreensYPos = -145f;

        void Start()
        {
            ClientPrefsService.Resolution
                .Subscribe(_ => StartPosition())
                .AddTo(this);
        }

        void StartPosition()
        {
            RectTransform.SetAnchoredY(
                DeviceService.IsNarrowScreen()
                ? narrowScreensYPos : regularYPos);
        }
    }
}
