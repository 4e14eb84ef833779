/*
 * HUD slot for one race, with an icon, worker, homeless and population counters, a resolve bar, an
 * expandable race panel and a tooltip. SetUp must run once after creation. It stores the race and
 * callbacks, wires the buttons, tooltip hover and event subscriptions, registers the per-frame and
 * slow updates, and configures the child widgets. The slot is shown only if the race is already
 * revealed; a later reveal event shows it and calls onEnabled. Each frame it refreshes the
 * free-workers counter, hides the panel button while the panel is open, and turns the race's
 * assign input into a button click; the slow update refreshes homeless and population counts. Pick
 * and UnPick fade the highlight in and out.
 */
using DG.Tweening;
using Rendania.Controller;
using Rendania.Model;
using Rendania.View.UI;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class RacesHUDSlot : GameMB, ISlot
    {
        [Header("Anims")]
        [SerializeField] private float highlightSpeed = 1;
        [SerializeField] private Ease highlightEase = Ease.Linear;

        [Header("Refs")]
        [SerializeField] private Button button;
        [SerializeField] private Button panelButton;
        /// <summary>
        /// Background highlight driven by the race-favored events, separate from the pick
        /// highlight.
        /// </summary>
        [SerializeField] private UIHighlight favoingHighlight;
        [SerializeField] private Image icon;
        [SerializeField] private Image highlight;
        [SerializeField] private CounterInt freeWorkersCounter;
        [SerializeField] private CounterInt homelessCounter;
        [SerializeField] private CounterInt populationCounter;
        [SerializeField] private RacePanel racePanel;
        [SerializeField] private RaceResolveBar resolveBar;
        [SerializeField] private RaceSlotTooltip tooltip;
        [SerializeField] private TooltipTrigger tooltipTrigger;

        private RaceModel race;
        /// <summary>
        /// Called only when the race is revealed after SetUp, not for a slot that starts visible.
        /// </summary>
        private Action onEnabled;
        /// <summary>
        /// Receives this slot, so the owner can tell which race was clicked.
        /// </summary>
        private Action<RacesHUDSlot> onClick;
        /// <summary>
        /// Both colors keep the highlight's RGB and differ only in alpha; they are computed in
        /// SetUpColors.
        /// </summary>
        private Color pickedColor;
        private Color unpickedColor;

        private void StartButtons()
        {
            button.AddCallback(OnClick);
            panelButton.AddCallback(ShowRacePanelClicked);
        }

        private void SetUpTrigger()
        {
            tooltipTrigger.OnPointerEnter.Subscribe(OnPointerEnter);
            tooltipTrigger.OnPointerExit.Subscribe(OnPointerExit);
            return;
        }

        private void PrepareForEvents()
        {
            // Blackboard and service events reach every slot, so each subscription filters to this
            // slot's race. AddTo(this) ends the subscription with this component.
            GameBlackboardService.OnRacePanelShowRequested
                .Where(r => r == race)
                .Subscribe(_ => ShowRacePanel())
                .AddTo(this);
            GameBlackboardService.OnRacePanelHideRequested
                .Where(r => r == race)
                .Subscribe(_ => HideRacePanel())
                .AddTo(this);
            RacesService.OnRaceRevealed
                .Where(r => r == race)
                .Subscribe(_ => Enable())
                .AddTo(this);
            // Not filtered, because every slot must react: the favored race switches its highlight
            // on, and all others switch theirs off.
            ResolveService.OnRaceFavored
                .Subscribe(OnRaceFavored)
                .AddTo(this);
        }

        private void Enable()
        {
            // Counters are refreshed before activation, so the first visible frame shows current
            // numbers.
            SelfUpdate();
            SetActive(true);
            onEnabled();
        }

        private void SetUpColors()
        {
            // Example: a highlight color of (1, 0.8, 0.2, 0.3) gives picked (1, 0.8, 0.2, 1) and
            // unpicked (1, 0.8, 0.2, 0), so tweens change only transparency. This must run before
            // any Pick or UnPick.
            this.pickedColor = new Color(highlight.color.r, highlight.color.g, highlight.color.b, 1);
            this.unpickedColor = new Color(highlight.color.r, highlight.color.g, highlight.color.b, 0);
        }

        public void SetUp(RaceModel race, Transform topEdgeAnchor, Action<RacesHUDSlot> onClick, Action onEnabled)
        {
            this.race = race;
            this.onClick = onClick;
            this.onEnabled = onEnabled;
            // Order matters: colors must exist before any pick tween, the race must be stored
            // before the filtered subscriptions and the child SetUps, and visibility is decided
            // last.
            StartButtons();
            SetUpColors();
            SetUpTrigger();
            PrepareForEvents();
            SetUpUpdate(SelfUpdate, true);
            SetUpSlowUpdate(SlowUpdate, true);
            SetUpIcons();
            SetUpBar();
            SetUpPanel(topEdgeAnchor);
            SetUpTooltip();
            SetUpButtons();
            SetUpFavoring();
            // One immediate update, so counters are correct before the first scheduled update.
            SelfUpdate();
            SetActive(IsRevealed());
        }

        private void SetUpIcons()
        {
            icon.sprite = race.roundIcon;
        }

        private void SetUpBar()
        {
            resolveBar.SetUp(race);
        }

        private void SetUpPanel(Transform topEdgeAnchor)
        {
            racePanel.SetUp(race, topEdgeAnchor);
        }

        private void SetUpTooltip()
        {
            tooltip.SetUp(race);
        }

        private void SetUpButtons()
        {
            // The main race button is disabled during the first tutorial of the current biome.
            button.enabled = !TutorialService.IsFirstTutorial(Biome);
        }

        private void ShowRacePanelClicked()
        {
            // While a tutorial is active, clicks do nothing; blackboard show requests bypass this
            // check by calling ShowRacePanel directly.
            if (TutorialService.IsActive()) { return; }

            ShowRacePanel();
        }

        private void ShowRacePanel()
        {
            // The tooltip is hidden before the panel opens.
            tooltip.Hide();
            racePanel.Show();
        }

        public void HideRacePanelClicked()
        {
            if (TutorialService.IsActive()) { return; }

            HideRacePanel();
        }

        private void HideRacePanel()
        {
            racePanel.Hide();
        }

        private void SelfUpdate()
        {
            UpdateCounter();
            UpdatePanelButton();
            ReadInput();
        }

        private void SlowUpdate()
        {
            homelessCounter.Set(VillagersService.GetHomelessAmount(race.Name));
            populationCounter.Set(VillagersService.GetRaceAmount(race.Name));
        }

        private void UpdateCounter()
        {
            freeWorkersCounter.Set(VillagersService.GetDefaultProfessionAmount(race.Name));
        }

        private void UpdatePanelButton()
        {
            // The panel button is visible only while the panel is not active in the hierarchy.
            panelButton.SetActive(!racePanel.ActiveInHierarchy);
        }

        private void OnClick()
        {
            onClick(this);
        }

        public void Pick()
        {
            highlight.DOColor(pickedColor, 1 / highlightSpeed).SetEase(highlightEase);
        }

        public void UnPick()
        {
            highlight.DOColor(unpickedColor, 1 / highlightSpeed).SetEase(highlightEase);
        }

        private void ReadInput()
        {
            if (InputService.WasTriggered(race.assignAction, false))
            {
                // Invoking onClick directly runs the same listeners a mouse click would, including
                // OnClick and the owner's callback.
                button.onClick.Invoke();
            }
        }

        public RaceModel GetRaceModel()
        {
            return race;
        }

        private void OnPointerEnter(PointerEventData eventData)
        {
            // The slot's own RectTransform is passed as the anchor the tooltip animates from.
            tooltip.Show(RectTransform);
        }

        private void OnPointerExit(PointerEventData eventData)
        {
            tooltip.Hide();
        }

        private bool IsRevealed()
        {
            return RacesService.IsRevealed(race);
        }

        private void SetUpFavoring()
        {
            // Sets the starting state, because OnRaceFavored reacts only to later favoring events.
            if (ResolveService.IsFavored(race.Name))
            {
                favoingHighlight.ForceHighlight();
            }
        }

        private void OnRaceFavored(string favored)
        {
            // Compares race names: true highlights this slot, false clears its highlight.
            favoingHighlight.SwitchHighlight(favored == race.Name);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref button, "RaceIcon");
            this.EnsureComponent(ref panelButton, "PanelButton");
            this.EnsureComponent(ref icon, "RaceIcon/Mask/Icon");
            this.EnsureComponent(ref highlight, "RaceIcon/Highlight");
            this.EnsureComponent(ref resolveBar, "ResolveBar");
            this.EnsureComponent(ref racePanel, "Panel");
            this.EnsureComponent(ref freeWorkersCounter, "BuildersIcon/Counter");
            this.EnsureComponent(ref homelessCounter, "HomelessIcon/Counter");
            this.EnsureComponent(ref populationCounter, "PopulationCounter");
            this.EnsureComponent(ref tooltip, "RaceSlotTooltip");
            this.EnsureComponent(ref tooltipTrigger, "RaceIcon");
            this.EnsureComponent(ref favoingHighlight, "BG/Highlight");
            // Starts fully transparent, matching the unpicked color.
            highlight.SetAlpha(0);
        }
    }
}
