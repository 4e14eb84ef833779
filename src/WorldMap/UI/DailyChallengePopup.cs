/*
 * A popup that shows the day's generated challenge and starts a game from it. It opens when the
 * blackboard's DailyChallengePopupRequested fires, filtered through WhenActive. Show generates a
 * fresh challenge, fills the slot lists for biome, races, modifiers, embark goods and bonuses and
 * rewards, then applies the picked difficulty. The challenge and difficulty fields are shared by
 * every setup step, so the challenge must be generated first. Picker changes re-run the magnitude,
 * seasonal-slot and reward sections. Embarking turns the challenge and difficulty into game
 * conditions before requesting and loading a new game. While visible, Update refreshes a countdown
 * to the next UTC midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.View.HUD;
using Rendania.View.Popups;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Rendania.WorldMap.UI
{
    public class DailyChallengePopup : Popup, IWorldObject
    {
        [Header("Text Settings")]
        [SerializeField] private string magnitudeOpeningTags = "<size=14><color=#B2A88F>";
        [SerializeField] private string magnitudeClosingTags = "</size></color>";

        [SerializeField] private Button embarkButton;
        [SerializeField] private Button closeButton;

        [SerializeField] private TMP_Text headerText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text biomeText;
        [SerializeField] private TMP_Text expCounter;
        [SerializeField] private TMP_Text magnitudeText;
        [SerializeField] private TMP_Text timeLeft;

        [SerializeField] private DailyDifficultyPicker difficultyPicker;
        [SerializeField] private GameObject completedMarker;

        [SerializeField] private List<LockedSeasonEffectSlot> seasonsSlots;
        [SerializeField] private List<GoodSlot> embarkGoodsSlots;
        [SerializeField] private List<EffectSlot> embarkBonusesSlots;
        [SerializeField] private List<EffectSlot> modifiersSlots;
        [SerializeField] private List<DailyPopupRaceSlot> racesSlots;
        [SerializeField] private List<MetaCurrencySlot> metaCurrenciesSlots;

        /// <summary>
        /// Replaced on every Show and null until the popup has been shown once; most setup and
        /// confirm steps read it.
        /// </summary>
        private DailyChallengeData challange;
        /// <summary>
        /// Holds the picker's current choice; it is set in SetUpDifficultyPicker and again on every
        /// OnDifficultyChanged.
        /// </summary>
        private DifficultyModel difficulty;

        protected override void Start()
        {
            base.Start();
            StartButtons();
            PrepareToShow();
        }

        private void PrepareToShow()
        {
            this.GetWorldBlackboardService()
                .DailyChallengePopupRequested
                .WhenActive(this)
                .Subscribe(Show)
                .AddTo(this);
        }

        private void StartButtons()
        {
            embarkButton.AddCallback(Confirm);
            closeButton.AddCallback(Hide);
        }

        private void Show(bool playShowAnim)
        {
            // Must run first, because every following step reads challange.
            SetUpChallange();
            SetUpDifficultyPicker();
            SetUpBiome();
            SetUpRaces();
            SetUpModifiers();
            SetUpEmbarkEffects();
            SetUpRewrads();
            // Applies the initial pick by hand so magnitude, seasonal slots and rewards match it;
            // SetUpRewrads therefore runs a second time here.
            OnDifficultyChanged(difficultyPicker.GetPickedDifficulty());
            AnimateShow(playShowAnim);
        }

        private void SetUpRaces()
        {
            // Duplicate villager races collapse so each race takes one slot.
            var races = challange.initialVillagers.Distinct();
            var i = 0;

            // Exactly gameplayRaces slots are filled; positions past the distinct races get null,
            // which the slot shows as its none icon. For example, with 5 slots and 3 distinct
            // races, slots 3 and 4 show that icon, and any further slots are hidden.
            for (; i < MB.Settings.gameplayRaces; i++)
                GetOrCreate(racesSlots, i).SetUp(i < races.Count() ? races.ElementAt(i) : null);

            this.HideRest(racesSlots, i);
        }

        private void SetUpRewrads()
        {
            var i = 0;

            // Slots follow the order of the rewards DailyService returns for this difficulty;
            // HideRest hides slots left over from a longer earlier list.
            foreach (var currency in MB.DailyService.GetRewardsFor(difficulty, challange.baseRewards))
                GetOrCreate(metaCurrenciesSlots, i++).SetUp(currency, false);

            this.HideRest(metaCurrenciesSlots, i);

            expCounter.text = GetText("WorldUI_FieldPanel_ExpCounter", GetPossibleExpPoints(GetBiome()));
            // Completion is checked per difficulty, so the marker can toggle as the player changes
            // difficulty.
            completedMarker.SetActive(IsCompleted());
        }

        private void SetUpDifficultyPicker()
        {
            difficultyPicker.SetUp(GetBiome(), OnDifficultyChanged);
            // Stores the picker's initial choice so the later setup steps have a difficulty before
            // OnDifficultyChanged runs.
            difficulty = difficultyPicker.GetPickedDifficulty();
        }

        private void SetUpConditionalEffects()
        {
            var i = 0;

            // i carries across both loops, so positive slots come first and negative ones follow.
            // With 2 positive and 3 negative effects, slots 0–1 get true, 2–4 get false, and the
            // rest are hidden.
            for (; i < difficulty.positiveEffects; i++)
                GetOrCreate(seasonsSlots, i).SetUp(true);

            for (; i < difficulty.positiveEffects + difficulty.negativeEffects; i++)
                GetOrCreate(seasonsSlots, i).SetUp(false);

            this.HideRest(seasonsSlots, i);
        }

        private void SetUpEmbarkEffects()
        {
            SetUpGoods(embarkGoodsSlots, challange.embarkGoods);
            SetUpEffects(embarkBonusesSlots, challange.embarkEffects, true);
        }

        private void SetUpModifiers()
        {
            SetUpModifiers(challange.earlyModifiers, 0);
            // Late modifiers start right after the early ones, so both lists share one slot list
            // without overlapping.
            SetUpModifiers(challange.lateModifiers, challange.earlyModifiers.Count);
            this.HideRest(modifiersSlots, challange.earlyModifiers.Count + challange.lateModifiers.Count);
        }

        private void SetUpModifiers(List<string> modifiers, int index)
        {
            foreach (var effectName in modifiers)
            {
                var effect = MB.Settings.GetEffect(effectName);
                // index is post-incremented, so index - 1 below refers to the slot just set up.
                GetOrCreate(modifiersSlots, index++).SetUp(effect, effect.IsPositive);
                // Sibling order puts positive effects before negative ones in the layout
                // regardless of list order; each positive moves to the front, so later positives
                // end up ahead of earlier ones.
                if (!effect.IsPositive)
                    modifiersSlots[index - 1].transform.SetAsLastSibling();
                else
                    modifiersSlots[index - 1].transform.SetAsFirstSibling();
            }
        }

        private void SetUpBiome()
        {
            biomeText.SetText(GetBiome().displayName);
        }

        private void SetUpChallange()
        {
            // A new generator runs on each Show, and its result replaces any earlier challenge.
            challange = new DailyChallengeGenerator().GenerateDaily();
        }

        private void Confirm()
        {
            // Conditions are built first from the current challenge and difficulty. Then a new
            // game is requested, and loading starts without being awaited.
            CreateGameConditions();
            MB.GameSaveService.RequestNewGame();
            MB.Controller.LoadGame().Forget();
        }

        private void CreateGameConditions()
        {
            new DailyChallengeConditionsCreator(challange, difficulty).CreateConditions();
        }

        private void OnDifficultyChanged(DifficultyModel difficulty)
        {
            this.difficulty = difficulty;
            SetUpMagnitudeText();
            SetUpConditionalEffects();
            SetUpRewrads();
        }

        private void SetUpMagnitudeText()
        {
            magnitudeText.text = $"{magnitudeOpeningTags}{GetText("WorldUI_FieldTooltip_SeasonalConditions_MagnitudeHeader")}{magnitudeClosingTags} {difficulty.effectsMagnitude}";
        }

        private void Update()
        {
            // The countdown only updates while the content is active in the hierarchy.
            if (content.gameObject.activeInHierarchy)
                UpdateTimeLeftText();
        }

        private void UpdateTimeLeftText()
        {
            // In the custom TimeSpan format the colons are escaped with backslashes; hh wraps at
            // 24 hours, which the sub-day countdown never reaches.
            timeLeft.text = GetText("WorldUI_DailyChallenge_TimeLeft", GetTimeUntillNextChallange().ToString(@"hh\:mm\:ss"));
        }

        private TimeSpan GetTimeUntillNextChallange()
        {
            // Adding a day and taking the Date gives the next UTC midnight. At 22:15:30 UTC the
            // result is 01:44:30. UtcNow is read twice, so the two readings may differ slightly.
            var target = MB.TimeService.UtcNow;
            target = target.AddDays(1);
            return target.Date - MB.TimeService.UtcNow;
        }

        private BiomeModel GetBiome()
        {
            return MB.Settings.GetBiome(challange.biome);
        }

        protected override GameObject GetMainParent()
        {
            return content.gameObject;
        }

        private int GetPossibleExpPoints(BiomeModel biome)
        {
            // Exp equals reputationToWin for this difficulty × the biome's ratio × the
            // difficulty's multiplier, rounded to an int. For example, 14 × 2 × 1.5 gives 42.
            return Mathf.RoundToInt(
                biome.difficulty.GetDataFor(difficulty).reputation.reputationToWin
                * biome.reputationToExpWinRatio
                * difficulty.expMultiplier);
        }

        private bool IsCompleted()
        {
            return MB.DailyService.IsCompletedToday(difficulty);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            // Each reference is resolved through EnsureComponent or EnsureArray using the child
            // path given under the content object.
            this.EnsureComponent(embarkButton, out embarkButton, "Content/EmbarkButton");
            this.EnsureComponent(closeButton, out closeButton, "Content/CloseButton");

            this.EnsureComponent(headerText, out headerText, "Content/HeaderText");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            this.EnsureComponent(biomeText, out biomeText, "Content/Conditions/Biome/Text");
            this.EnsureComponent(expCounter, out expCounter, "Content/Interaction/Rewards/Slots/Counter");
            this.EnsureComponent(magnitudeText, out magnitudeText, "Content/Conditions/SeasonalEffects/Magnitude/Text");
            this.EnsureComponent(timeLeft, out timeLeft, "Content/Info/TimeCounter");
            this.EnsureComponent(difficultyPicker, out difficultyPicker, "Content/Interaction/Difficulty");
            EnsureComponent(completedMarker, out completedMarker, "Content/Interaction/Rewards/CompletedMarker");

            this.EnsureArray(seasonsSlots, out seasonsSlots);
            this.EnsureArray(racesSlots, out racesSlots);
            // Goods slots and bonus slots are both searched under the same EmbarkBonuses path.
            this.EnsureArray(embarkGoodsSlots, out embarkGoodsSlots, "Content/Conditions/EmbarkBonuses");
            this.EnsureArray(embarkBonusesSlots, out embarkBonusesSlots, "Content/Conditions/EmbarkBonuses");
            this.EnsureArray(modifiersSlots, out modifiersSlots, "Content/Conditions/Modifiers");
            this.EnsureArray(metaCurrenciesSlots, out metaCurrenciesSlots, "Content/Interaction");
        }
    }
}
