/*
 * Waits for the map to be ready, then listens to open and close signals from two UI panels and
 * switches a Physics2DRaycaster's enabled flag to match; AddTo ties each subscription to this
 * component's lifetime.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace Rendania.WorldMap.Controllers
{
    //Utility component to disable raycasting while the Capital Upgrade Panel or the Goals Popup is opened.
    public class CapitalRaycasterController : WorldMB
    {
        [SerializeField]
        private Physics2DRaycaster raycaster;


        private void Start()
        {
            CallWhenMapReady(SetUp);
        }

        private void SetUp()
        {
            // Open signals disable and close signals enable, with no count kept, so closing either
            // panel turns raycasting back on.
            WorldBlackboardService.CapitalUpgradePanelRequested
                .Subscribe(_ => DisableRaycaster())
                .AddTo(this);

            BlackboardService.GoalsPopupRequested
                .Subscribe(_ => DisableRaycaster())
                .AddTo(this);

            WorldBlackboardService.CapitalUpgradePanelClosed
                .Subscribe(_ => EnableRaycaster())
                .AddTo(this);

            BlackboardService.GoalsPopupClosed
                .Subscribe(_ => EnableRaycaster())
                .AddTo(this);
        }

        private void DisableRaycaster()
        {
            raycaster.enabled = false;
        }

        private void EnableRaycaster()
        {
            raycaster.enabled = true;
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, and this fills the
        /// serialized raycaster reference there.
        /// </summary>
        private void Reset()
        {
            this.EnsureComponent(raycaster, out raycaster);
        }
    }
}
