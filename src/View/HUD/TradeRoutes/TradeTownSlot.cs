/*
 * Shows a town card with its name, frame and biome icons, an extend-offers button, and a standing
 * level with a progress bar. SetUp snaps the shown level and progress straight to the town's
 * state. When a route for this town is collected, only the targets change, and Update animates the
 * bar toward them in unscaled time. If the level went up, the bar fills to 1, then ShowLevelUp
 * raises the shown level by one, resets the bar to 0 and plays a sound. This repeats until the
 * shown level reaches the target.
 */
using eeTools;
using Rendania.Model.State;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD.TradeRoutes
{
    public class TradeTownSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        Model.Configs.TradeRoutesConfig Config => MB.Settings.tradeRoutesConfig;

        [SerializeField] Slider progressBar;
        [SerializeField] Image frame;
        [SerializeField] Image biomeIcon;
        [SerializeField] TMP_Text levelText;
        [SerializeField] TMP_Text nameText;
        [SerializeField] ExtendOffersSlot extendButton;

        [SerializeField] float animationSpeed = 0.5f;

        TradeTownState state;

        /// <summary>
        /// The shown values are what is on screen; the target values are where the animation is
        /// heading.
        /// </summary>
        int shownLevel;
        int targetLevel;

        float shownProgress;
        float targetProgress;

        void Start()
        {
            PrepareForEvents();
        }

        void PrepareForEvents()
        {
            GameMB.TradeRoutesService.OnRouteCollected.WhenActive(this).Subscribe(OnRouteCollected).AddTo(this);
        }

        public void SetUp(TradeTownState state)
        {
            this.state = state;
            SetUpName();
            SetUpInitialStanding();
            SetUpIcons();
            SetUpExtendButton();
            SetActive(true);
        }

        void SetUpExtendButton()
        {
            extendButton.SetUp(state);
        }

        void SetUpName()
        {
            nameText.text = state.hasStaticName ? GetText(state.townName) : state.townName;
        }

        void SetUpInitialStanding()
        {
            targetLevel = state.standingLevel;
            // At max standing the bar shows 0. Otherwise it shows current value over the value
            // needed, for example 30 of 120 gives 0.25.
            targetProgress = state.isMaxStanding ? 0 : (float)state.currentStandingValue / state.valueForLevelUp;
            SetLevel(targetLevel);
            SetProgress(targetProgress);
        }

        void SetProgress(float progress)
        {
            shownProgress = progress;
            progressBar.value = progress;
        }

        void SetLevel(int level)
        {
            shownLevel = level;
            levelText.text = level.ToString();
        }

        void SetUpIcons()
        {
            frame.sprite = GetFrameIcon();
            biomeIcon.sprite = GetBiomeIcon();
        }

        Sprite GetFrameIcon()
        {
            // Frame priority: a faction's frame first, then the capital frame when the biome is
            // the capital biome, otherwise the player town frame.
            if (state.faction.IsNotNone()) return MB.Settings.GetFaction(state.faction).tradeRoutesFrame;
            if (state.biome == MB.Settings.capitalBiome.Name) return Config.capitalTownFrame;
            return Config.playerTownFrame;
        }

        Sprite GetBiomeIcon()
        {
            return MB.Settings.GetBiome(state.biome).icon;
        }

        public TradeTownState GetState() => state;

        public void OnPointerEnter(PointerEventData eventData)
        {
            GetTooltip()?.Show(RectTransform, state);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GetTooltip()?.Hide(RectTransform);
        }

        TradeTownSlotTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<TradeTownSlotTooltip>();
        }

        void OnRouteCollected(RouteState route)
        {
            // Routes are matched to this town by name. Unlike SetUpInitialStanding, there is no
            // max-standing check here, so the raw ratio becomes the target.
            if (state.townName != route.townName) return;
            targetLevel = state.standingLevel;
            targetProgress = (float)state.currentStandingValue / state.valueForLevelUp;
        }

        void Update()
        {
            UpdateProgress();
        }

        void UpdateProgress()
        {
            // AddProgress only adds to the bar. If the target is lower than the shown value at the
            // same level, the clamp pulls the bar down to the target at once. For example, shown
            // 0.8 with target 0.3 becomes 0.3.
            if (!Mathf.Approximately(targetProgress, shownProgress))
            {
                AddProgress();
            }

            // Example: shown level 2, target level 4, target progress 0.3. The bar fills to 1, the
            // level shows 3 and the bar resets; it fills to 1 again, the level shows 4 and the bar
            // resets; then it fills to 0.3.
            if (shownProgress >= 1 && targetLevel != shownLevel)
            {
                ShowLevelUp();
            }
        }

        /// <summary>
        /// Unscaled time keeps the animation running when the time scale changes. With
        /// animationSpeed 0.5, a full bar takes about two seconds.
        /// </summary>
        void AddProgress()
        {
            SetProgress(ClampProgress(shownProgress + Time.unscaledDeltaTime * animationSpeed));
        }

        float ClampProgress(float progress)
        {
            // While the shown and target levels differ, the cap is 1 so the bar fills completely.
            // Once the levels match, the cap is targetProgress.
            return Mathf.Clamp(progress, 0, (targetLevel == shownLevel) ? targetProgress : 1);
        }

        void ShowLevelUp()
        {
            SetLevel(shownLevel + 1);
            SetProgress(0);
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.TradeRoutesLevelUp);
        }

        #region Editor

        void EditorSetUp()
        {
            this.EnsureComponent(extendButton, out extendButton, "Button");
            this.EnsureComponent(progressBar, out progressBar, "Standing");
            this.EnsureComponent(levelText, out levelText);
            this.EnsureComponent(nameText, out nameText);
        }

        #endregion
    }
}
