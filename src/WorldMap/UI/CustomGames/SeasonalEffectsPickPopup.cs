/*
 * Lets the player choose seasonal effects for a custom game from every simple and conditional
 * effect flagged for custom mode. Show stores the caller's pick list and cap, builds the effect
 * list and gives it to the search bar. The search bar calls Rebuild with whatever subset it shows.
 * Show then awaits a task that completes on confirm or cancel, while each slot click toggles its
 * effect in the shared pick list by name. The slot classes pair a name and highlight with an icon
 * slot whose frame and tooltip depend on the effect's sign and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.SeasonConditions;
using Rendania.View.Popups;
using Cysharp.Threading.Tasks;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class SeasonalEffectsPickPopup : Popup, IWorldObject
    {
        [SerializeField] private Button hideButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private SeasonalEffectsSearchBar searchBar;
        [SerializeField] private TMP_Text picksText;
        [SerializeField] private Rendania.View.GridLayout layout;
        [SerializeField] private List<SeasonalEffectsPickSlot> slots;

        /// <summary>
        /// Every effect offered in the current session, replaced on each Show.
        /// </summary>
        private List<SeasonalEffect> all = new List<SeasonalEffect>();
        private int maxPicks;
        /// <summary>
        /// The caller's own list, edited in place by slot clicks, so Confirm returns that same list
        /// with the changes.
        /// </summary>
        private List<SeasonalEffect> picks;

        /// <summary>
        /// A new source is made for each Show. Confirm and Cancel complete it, and TrySetResult
        /// ignores any later completion.
        /// </summary>
        private UniTaskCompletionSource<List<SeasonalEffect>> task;

        protected override void Start()
        {
            StartButton();
            base.Start();
        }

        private void StartButton()
        {
            hideButton.AddCallback(Cancel);
            confirmButton.AddCallback(Confirm);
        }

        /// <summary>
        /// picks and maxPicks must be set before Rebuild, which reads them to mark slots and fill
        /// the counter.
        /// </summary>
        public async UniTask<List<SeasonalEffect>> Show(List<SeasonalEffect> picks, int maxPicks)
        {
            this.picks = picks;
            this.maxPicks = maxPicks;
            PrepareAllEffects();
            SetUpSearchBar();
            Rebuild(all);
            CreateTask();
            AnimateShow();
            return await task.Task;
        }

        private void CreateTask() => task = new UniTaskCompletionSource<List<SeasonalEffect>>();

        private void PrepareAllEffects() => all = CreateEffects();

        private void SetUpSearchBar() => searchBar.SetUp(all, Rebuild);

        /// <summary>
        /// Simple effects come before conditional ones. The descending sort on IsPositive then
        /// moves positive effects ahead of negative ones, and because OrderByDescending is stable,
        /// each group keeps that source order.
        /// </summary>
        private List<SeasonalEffect> CreateEffects() => MB.Settings.simpleSeasonalEffects
            .Where(se => se.isInCustomMode)
            .Select(se => new SeasonalEffect(se.Name, SeasonEffectType.SimplePerk))
            .Concat(MB.Settings.conditionalSeasonalEffects
                .Where(ce => ce.isInCustomMode)
                .Select(ce => new SeasonalEffect(ce.Name, SeasonEffectType.Conditional)))
            .OrderByDescending(se => MB.Settings.GetSeasonalEffect(se.name).IsPositive)
            .ToList();

        /// <summary>
        /// This is also the search bar's callback, so filtering redraws the slots with their
        /// current pick marks.
        /// </summary>
        private void Rebuild(List<SeasonalEffect> effects)
        {
            RebuildSlots(effects);
            UpdateConfirmButton();
        }

        private void RebuildSlots(List<SeasonalEffect> effects)
        {
            var cur = 0;
            foreach (var effect in effects)
            {
                this.GetOrCreate(slots, cur++)
                    .SetUp(effect, IsPicked(effect), OnSlotClicked);
            }

            this.HideRest(slots, cur);
            layout.Rebuild<SeasonalEffectsPickSlot>(slots);
        }

        /// <summary>
        /// Picks are matched by name, so removing one drops every pick with that name, duplicates
        /// included.
        /// </summary>
        private void OnSlotClicked(SeasonalEffectsPickSlot slot)
        {
            if (IsPicked(slot.GetEffect()))
            {
                picks.RemoveAll(se => se.name == slot.GetEffect().name);
                slot.Unpick();
            }
            else
            {
                picks.Add(slot.GetEffect());
                slot.Pick();
            }

            UpdateConfirmButton();
        }

        private bool IsPicked(SeasonalEffect model) => picks.Any(se => se.name == model.name);

        private void UpdateConfirmButton()
        {
            // Confirm is allowed at or under the cap, zero picks included. With maxPicks 3, a
            // fourth pick disables it until one is removed.
            confirmButton.interactable = picks.Count <= maxPicks;
            picksText.text = GetText("WorldUI_SeasonalEffectsPickPopup_PickCounter", picks.Count, maxPicks);
        }

        private void Confirm()
        {
            task.TrySetResult(picks);
            Hide();
        }

        private void Cancel()
        {
            // Null tells the awaiting caller the popup was cancelled, which is distinct from
            // confirming an empty list.
            task.TrySetResult(null);
            Hide();
        }

        protected override GameObject GetMainParent() => content.gameObject;

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureArray(slots, out slots);
            this.EnsureComponent<Rendania.View.GridLayout>(layout, out layout, "Content/ScrollView/Viewport/Content");
            this.EnsureComponent<Button>(hideButton, out hideButton, "Content/HideButton");
            this.EnsureComponent<Button>(confirmButton, out confirmButton, "Content/Confirm");
            this.EnsureComponent<SeasonalEffectsSearchBar>(searchBar, out searchBar, "Content/SearchBar");
            this.EnsureComponent<TMP_Text>(picksText, out picksText, "Content/PicksText");
        }
    }

    /// <summary>
    /// One row in the pick grid. It reports clicks to the popup, which decides whether to call Pick
    /// or Unpick.
    /// </summary>
    public class SeasonalEffectsPickSlot : MB, ISlot
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private Button button;
        [SerializeField] private UIHighlight highlight;
        [SerializeField] private StaticSeasonalEffectsSlot slot;
        private SeasonalEffect effect;
        private Action<SeasonalEffectsPickSlot> onClick;

        private void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(SeasonalEffect effect, bool isPicked, Action<SeasonalEffectsPickSlot> onClick)
        {
            this.effect = effect;
            this.onClick = onClick;
            SetUpMainSlot();
            SetUpTexts();
            SetUpHighlight(isPicked);
            SetActive(true);
        }

        private void SetUpMainSlot() => slot.SetUp(effect);

        private void SetUpTexts() => nameText.text = MB.Settings.GetSeasonalEffect(effect.name).DisplayName;

        /// <summary>
        /// The forced highlight restores the pick state whenever the slot is rebuilt, for example
        /// after a search.
        /// </summary>
        private void SetUpHighlight(bool isPicked) => highlight.SwitchForceHighlight(isPicked);

        private void OnClick() => onClick.Invoke(this);

        public SeasonalEffect GetEffect() => effect;

        public void Pick() => highlight.Highlight();
        public void Unpick() => highlight.Unhighlight();

        private void EditorSetUp()
        {
            this.EnsureComponent<StaticSeasonalEffectsSlot>(slot, out slot);
            this.EnsureComponent<UIHighlight>(highlight, out highlight);
            this.EnsureComponent<TMP_Text>(nameText, out nameText, "Name");
            this.EnsureComponent<Button>(button, out button);
        }
    }

    /// <summary>
    /// Supplies each effect's display name and description to the base search bar, both read from
    /// the effect's model.
    /// </summary>
    public class SeasonalEffectsSearchBar : BaseSearchBar<SeasonalEffect>
    {
        protected override string GetDisplayName(SeasonalEffect element) =>
            MB.Settings.GetSeasonalEffect(element.name).DisplayName;

        protected override string GetDescription(SeasonalEffect element) =>
            MB.Settings.GetSeasonalEffect(element.name).Description;
    }

    /// <summary>
    /// Shows one seasonal effect as an icon with a positive or negative frame color and a tooltip
    /// on hover.
    /// </summary>
    public class StaticSeasonalEffectsSlot : MB
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image frame;

        [SerializeField] private Rendania.View.UI.TooltipTrigger tooltipTrigger;
        [SerializeField] private TooltipSettingsOverride tooltipSettings;

        private ISeasonalEffectModel model;

        protected virtual void Start()
        {
            tooltipTrigger.OnPointerEnter
                .Subscribe(_ => ShowTooltip())
                .AddTo(this);

            tooltipTrigger.OnPointerExit
                .Subscribe(_ => HideTooltip())
                .AddTo(this);
        }

        public void SetUp(SeasonalEffect effect)
        {
            model = MB.Settings.GetSeasonalEffect(effect.name);
            SetUpIcon();
            SetUpFrame();
            SetActive(true);
        }

        private void SetUpIcon() => icon.sprite = model.Icon;

        private void SetUpFrame() => frame.color = model.IsPositive
            ? MB.Settings.RewardColorCommonPositive
            : MB.Settings.RewardColorCommonNegative;

        /// <summary>
        /// A conditional effect gets the conditional tooltip with its conditional model, and any
        /// other type falls back to the simple tooltip.
        /// </summary>
        private void ShowTooltip()
        {
            if (model.Type == SeasonEffectType.Conditional)
            {
                MB.TooltipsService.Get<StaticSeasonConditionalEffectTooltip>()
                    ?.Show(RectTransform, MB.Settings.GetConditionalSeasonalEffect(model.Name), tooltipSettings.settings);
                return;
            }

            MB.TooltipsService.Get<StaticSeasonSimpleEffectTooltip>()
                ?.Show(RectTransform, MB.Settings.GetSimpleSeasonalEffect(model.Name), tooltipSettings.settings);
        }

        /// <summary>
        /// Hides both tooltip kinds because the slot does not record which one it showed, and a
        /// missing tooltip is skipped by the null checks.
        /// </summary>
        private void HideTooltip()
        {
            MB.TooltipsService.Get<StaticSeasonConditionalEffectTooltip>()?.Hide(RectTransform);
            MB.TooltipsService.Get<StaticSeasonSimpleEffectTooltip>()?.Hide(RectTransform);
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent<Rendania.View.UI.TooltipTrigger>(tooltipTrigger, out tooltipTrigger);
            this.EnsureComponent<TooltipSettingsOverride>(tooltipSettings, out tooltipSettings);
            this.EnsureComponent<Image>(icon, out icon, "IconParent/Icon");
            this.EnsureComponent<Image>(frame, out frame, "IconParent/Frame");
        }
    }
}
