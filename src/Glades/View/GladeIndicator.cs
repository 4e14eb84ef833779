/*
 * Drives a UI marker that follows a glade under exploration and shows how much of it remains
 * hidden. Show stores the exploration state and the close callback, points the world indicator at
 * the glade's middle field, colors the bar by what the glade holds and activates the object. From
 * then on Update refills the bar every frame, so Show must run before the object is active. A left
 * click requests focus on the middle field, a right click passes the exploration back through the
 * close callback, and hovering shows a tooltip listing the glade's contents.
 */
using System;
using System.Linq;
using Rendania.View;
using Rendania.Model.State;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Glades.View
{
    public class GladeIndicator : GameMB
    {
        [SerializeField] private MultiButton button = default;
        [SerializeField] private Image progressBar = default;
        [SerializeField] private WorldIndicator indicator = default;
        private GladeState Glade => exploration.glade;

        private GladeExplorationState exploration;
        private Action<GladeExplorationState> onClosed;
        private bool isShowingTooltip;

        private void Start()
        {
            SetUpButton();
        }

        private void SetUpButton()
        {
            button.AddListener(OnLeftClicked);
            button.AddRightListener(OnRightClicked);
            button.AddPointerEnterListener(OnPointerEnter);
            button.AddPointerExitListener(OnPointerExit);
        }

        public void Show(GladeExplorationState exploration, Action<GladeExplorationState> onClosed)
        {
            this.exploration = exploration;
            this.onClosed = onClosed;
            SetUpIndicator();
            SetUpProgressBar();
            // Runs once here so the bar has the right fill before the object becomes visible.
            Update();
            SetActive(true);
        }

        private void SetUpIndicator() => indicator.SetTarget(GetFieldInTheMiddle());
        private void SetUpProgressBar() => progressBar.color = GetBarColor();

        private void Update()
        {
            UpdateProgressBar();
        }

        /// <summary>
        /// The bar shows what is still hidden, so a hidingProgress of 0.25 gives a fill of 0.75.
        /// </summary>
        private void UpdateProgressBar() => progressBar.fillAmount = 1 - exploration.hidingProgress;

        private void OnLeftClicked() => GameBlackboardService.OnFocusRequested.OnNext(GetFieldInTheMiddle());

        private void OnRightClicked() => onClosed(exploration);

        private void OnPointerEnter()
        {
            isShowingTooltip = true;
            GetTooltip()?.Show(RectTransform, Glade);
        }
        
        private void OnPointerExit() => HideTooltip();

        private GladeIndicatorTooltip GetTooltip() => MB.TooltipsService.Get<GladeIndicatorTooltip>();

        /// <summary>
        /// Closes a tooltip left open by a hover when the indicator is disabled, so it does not
        /// outlive its target.
        /// </summary>
        private void OnDisable()
        {
            if (isShowingTooltip)
            {
                HideTooltip();
            }
        }

        private void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            isShowingTooltip = false;
        }

        private Vector2Int GetFieldInTheMiddle() => GladesService.GetFieldInTheMiddle(Glade);

        /// <summary>
        /// The checks run in priority order: a dangerous glade comes first, then any negative
        /// relic, then any reward, and otherwise the deposit color.
        /// </summary>
        private Color GetBarColor()
        {
            if (IsDangerous())
            {
                return MB.Settings.DangerousThreatGladeColor;
            }
            if (IsNegative())
            {
                return MB.Settings.ThreatGladeColor;
            }

            if (Glade.rewards.Count > 0)
            {
                return MB.Settings.RewardGladeColor;
            }

            return MB.Settings.DepositGladeColor;
        }

        private bool IsDangerous() => GladesService.IsDangerous(Glade);

        private bool IsNegative() => Glade.relics.Any(r => MB.Settings.GetRelic(r.name).IsNegative);

        private void EditorSetUp()
        {
            this.EnsureComponent<MultiButton>(button, out button);
            this.EnsureComponent<WorldIndicator>(indicator, out indicator);
            this.EnsureComponent<Image>(progressBar, out progressBar, "ProgressBar");
            // The prefab starts hidden until Show activates it.
            SetActive(false);
        }
    }
}
