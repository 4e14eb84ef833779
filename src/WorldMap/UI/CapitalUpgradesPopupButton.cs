/*
 * Button that raises the capital upgrade panel request. Its optional indicator is shown only in
 * Ironman mode, when some upgrade is affordable. The indicator is refreshed once the map is ready
 * and on each upgrade unlock.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CapitalUpgradesPopupButton : WorldMB
    {
        [SerializeField] bool playShowAnim = true;
        [SerializeField] Button button;

        [Header("Optional")]
        [SerializeField] GameObject indicator;

        void Start()
        {
            button.OnClickAsObservable().Subscribe(_ => OpenUpgradesPopup()).AddTo(this);
            WorldBlackboardService.CapitalUpgradeUnlocked.Subscribe(_ => SetUpIndicator()).AddTo(this);
            CallWhenMapReady(SetUpIndicator);
        }

        void OpenUpgradesPopup()
        {
            WorldBlackboardService.CapitalUpgradePanelRequested.OnNext(playShowAnim);
        }

        void SetUpIndicator()
        {
            if (indicator == null) return;
            // Outside Ironman mode, the indicator is always hidden.
            if (!IsIronman)
            {
                indicator.SetActive(false);
                return;
            }

            indicator.SetActive(IronmanService.CanAffordAnyUpgrade());
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
