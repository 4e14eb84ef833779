/*
 * Collects every custom-game setting from a set of child panels, then either starts a new game
 * from them or saves and loads them as a layout. In Start the popup wires its buttons and
 * subscribes to the blackboard's CustomGamePopupRequested stream. Each emission calls Show, which
 * runs each panel's SetUp and then animates in. Embark reads all panels into a CustomGameRequest,
 * turns it into game conditions, requests a new game and starts loading it, in that order. Save
 * and Load wait for a pick from the layouts popup and then copy panel state into or out of that
 * layout, with most numeric settings kept as option indices.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.Model.Configs.Difficulty;
using Rendania.Model.State.CustomGames;
using Rendania.View.Popups;
using Rendania.WorldMap.Services;
using Rendania.WorldMap.UI.Fluxy;
using Rendania.WorldMap.ConditionsCreator;
using System.Linq;
using Rendania.Services;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Rendania.WorldMap.UI.CustomGames {
    public class CustomGamePopup : Popup, IWorldObject {

        [SerializeField] Button embarkButton;
        [SerializeField] Button closeButton;
        [SerializeField] Button saveButton;
        [SerializeField] Button loadButton;
        [SerializeField] CustomGameModifiersPanel modifiersPanel;
        [SerializeField] CustomGameDifficultyPicker difficultyPicker;
        [SerializeField] CustomGameReputationPanel reputationPanel;
        [SerializeField] CustomGameSeasonsDurationPanel seasonsPanel;
        [SerializeField] CustomGameSeedPanel seedPanel;
        [SerializeField] CustomGameBiomePanel biomePanel;
        [SerializeField] CustomGameRacesPanel racesPanel;
        [SerializeField] CustomGameSeasonalEffectsPanel seasonalEffectsPanel;
        [SerializeField] CustomGameBlightPanel blightPanel;
        [SerializeField] CustomGameTradeTownsPanel tradeTownsPanel;
        [SerializeField] CustomGameEmbarkGoodsPanel goodsPanel;
        [SerializeField] CustomGameEmbarkEffectsPanel effectsPanel;
        /// <summary>
        /// Used by both Save and Load. GetPickedLayout's isSave flag selects the mode, and a null
        /// result means no layout was picked, in which case neither method changes anything.
        /// </summary>
        [SerializeField] CustomGameLayoutsPopup layoutsPopup;
        /// <summary>
        /// Not used directly here: SetUpSeasonalEffects hands it to the seasonal effects panel,
        /// which opens it for manual picks.
        /// </summary>
        [SerializeField] SeasonalEffectsPickPopup seasonalEffectsPickPopup;

        /// <summary>
        /// Hierarchy paths relative to this popup, used by EditorSetUp here and by
        /// CustomGameReputationPanel. Renaming or moving these scene objects breaks those lookups.
        /// </summary>
        public const string LeftPanelPath = "Content/Left/Scroll View/Viewport/Content";
        public const string MiddlePanelPath = "Content/Middle/Scroll View/Viewport/Content";

        protected override void Start() {
            base.Start();
            StartButtons();
            PrepareToShow();
        }

        void PrepareToShow() {
            // The emitted bool becomes Show's playShowAnim. AddTo ties the subscription to this
            // component, so it is disposed when the popup is destroyed.
            this.GetWorldBlackboardService()
                .CustomGamePopupRequested
                .WhenActive(this)
                .Subscribe(Show)
                .AddTo(this);
        }

        void StartButtons() {
            embarkButton.AddCallback(Confirm);
            closeButton.AddCallback(Hide);
            saveButton.AddCallback(SaveClicked);
            loadButton.AddCallback(LoadClicked);
        }

        /// <summary>
        /// Runs every panel's SetUp on each request, so picks from an earlier opening are reset
        /// wherever that SetUp resets them. For example, the races panel clears its picks and the
        /// reputation sliders go back to config defaults. The show animation only starts after all
        /// panels are filled.
        /// </summary>
        void Show(bool playShowAnim) {
            SetUpDifficulty();
            SetUpRaces();
            SetUpModifiers();
            SetUpReputation();
            SetUpSeasons();
            SetUpSeed();
            SetUpBiome();
            SetUpSeasonalEffects();
            SetUpBlight();
            SetUpTradeTowns();
            SetUpEmbarkGoods();
            SetUpEmbarkEffects();
            AnimateShow(playShowAnim);
        }

        void SetUpDifficulty() {
            // The difficulty picker always gets the first configured biome, not the one chosen in
            // the biome panel.
            difficultyPicker.SetUp(GetBiome(), OnDifficultyChanged);
        }

        void SetUpRaces() {
            racesPanel.SetUp();
        }

        void SetUpModifiers() {
            modifiersPanel.SetUp();
        }

        void SetUpReputation() {
            reputationPanel.SetUp();
        }

        void SetUpSeasons() {
            seasonsPanel.SetUp();
        }

        void SetUpSeed() {
            seedPanel.SetUp();
        }

        void SetUpBiome() {
            biomePanel.SetUp();
        }

        void SetUpSeasonalEffects() {
            // The seasonal effects panel keeps this popup reference and opens it later when its
            // pick button is clicked.
            seasonalEffectsPanel.SetUp(seasonalEffectsPickPopup);
        }

        void SetUpBlight() {
            blightPanel.SetUp();
        }

        void SetUpTradeTowns() {
            tradeTownsPanel.SetUp();
        }

        void SetUpEmbarkGoods() {
            goodsPanel.SetUp();
        }

        void SetUpEmbarkEffects() {
            effectsPanel.SetUp();
        }

        void OnDifficultyChanged(DifficultyModel difficulty) {
        }

        /// <summary>
        /// Conditions are built from the current panels before the new game is requested and
        /// loading starts. LoadGame is fire-and-forget, so Confirm returns before loading finishes.
        /// </summary>
        void Confirm() {
            CreateGameConditions();
            MB.GameSaveService.RequestNewGame();
            MB.Controller.LoadGame().Forget();
        }

        void CreateGameConditions() {
            // The creator is built for this one call and is not kept.
            new CustomGameConditionsCreator(CreateCustomGameRequest())
                .CreateConditions();
        }

        CustomGameRequest CreateCustomGameRequest() {
            // Snapshots every panel at the moment of embarking. In random seasonal mode,
            // seasonalEffects is null and the two amounts carry the split. In manual mode it is
            // the picked list and both amounts are 0. blueprintsConfig is chosen by the same
            // slider index as reputationToWin.
            return new CustomGameRequest {
                seed = seedPanel.GetSeed(),
                biome = biomePanel.GetBiome(),
                races = racesPanel.GetRaces(),
                modifiers = modifiersPanel.GetPickedModifiers(),
                difficulty = difficultyPicker.GetPickedDifficulty(),
                reputationToWin = reputationPanel.GetReputationToWin(),
                reputationPenaltyToLoose = reputationPanel.GetReputationPenaltyToLoose(),
                reputationPenaltyPerSec = reputationPanel.GetReputationPenaltyPerSec(),
                blueprintsConfig = reputationPanel.GetPickedBlueprintsConfig(),
                drizzleDuration = seasonsPanel.GetDrizzleDuration(),
                clearanceDuration = seasonsPanel.GetClearanceDuration(),
                stormDuration = seasonsPanel.GetStormDuration(),
                seasonalEffects = seasonalEffectsPanel.GetSeasonalEffects(),
                positiveSeasonalEffectsAmount = seasonalEffectsPanel.GetPositiveAmount(),
                negativeSeasonalEffectsAmount = seasonalEffectsPanel.GetNegativeAmount(),
                isBlightActive = blightPanel.GetBlightActive(),
                blightFootprintRate = blightPanel.GetFootprint(),
                blightCorruptionRate = blightPanel.GetCorruption(),
                tradeTowns = tradeTownsPanel.GetTradeTowns(),
                embarkGoods = goodsPanel.GetEmbarkGoods(),
                embarkEffects = effectsPanel.GetEmbarkEffects(),
            };
        }

        /// <summary>
        /// Uses LINQ First, so it throws InvalidOperationException if Settings.biomes is empty.
        /// </summary>
        protected BiomeModel GetBiome() => MB.Settings.biomes.First();

        /// <summary>
        /// The base popup shows and hides the inherited content object instead of this GameObject.
        /// </summary>
        protected override GameObject GetMainParent() {
            return content.gameObject;
        }

        void SaveClicked() {
            // Forget starts the async save without awaiting it, so the click handler returns
            // immediately.
            Save().Forget();
        }

        void LoadClicked() {
            Load().Forget();
        }

        async UniTask Save() {
            var save = await layoutsPopup.GetPickedLayout(isSave: true);
            if (save == null) {
                return;
            }

            // The layout stores identifiers rather than model objects: the biome and races by
            // Name, modifiers by their effect, embark effects by name, and slider settings by
            // index. Load hands these same values back to each panel's SetLayout.
            save.seed = seedPanel.GetSeed();
            save.biome = biomePanel.GetBiome().Name;
            save.races = racesPanel.GetRaces().Select(r => r.Name).ToList();
            save.difficultyIndex = difficultyPicker.GetPickedDifficulty().index;
            save.modifiers = modifiersPanel.GetPickedModifiers().Select(m => m.effect).ToList();
            save.tradeTownsFactions = tradeTownsPanel.GetTradeTowns();
            save.embarkGoods = goodsPanel.GetEmbarkGoods();
            save.embarkEffects = effectsPanel.GetEmbarkEffects().SelectNames().ToList();
            save.reputationIndex = reputationPanel.GetReputationIndex();
            save.reputationPenaltyIndex = reputationPanel.GetReputationPenaltyIndex();
            save.reputationPenaltyRateIndex = reputationPanel.GetReputationPenaltyRateIndex();
            save.drizzleDurationIndex = seasonsPanel.GetDrizzleIndex();
            save.clearanceDurationIndex = seasonsPanel.GetClearanceIndex();
            save.stormDurationIndex = seasonsPanel.GetStormIndex();
            save.isBlightActive = blightPanel.GetBlightActive();
            save.blightFootprintIndex = blightPanel.GetFootprintIndex();
            save.blightCorruptionIndex = blightPanel.GetCorruptionIndex();
            save.seasonalEffects = seasonalEffectsPanel.GetSeasonalEffects();
            save.positiveSeasonalEffectsAmount = seasonalEffectsPanel.GetPositiveAmount();
            save.negativeSeasonalEffectsAmount = seasonalEffectsPanel.GetNegativeAmount();

            // Persistence is delegated to CustomGamesService only after every field has been
            // written.
            MB.CustomGamesService.SaveLayout(save);
        }

        async UniTask Load() {
            var layout = await layoutsPopup.GetPickedLayout(isSave: false);
            if (layout == null) {
                return;
            }

            // Applies the layout straight to each of the twelve panels without calling Show, so
            // the panels are not reset first. Each panel resolves its saved names or indices
            // itself.
            difficultyPicker.SetLayout(layout.difficultyIndex);
            racesPanel.SetLayout(layout.races);
            modifiersPanel.SetLayout(layout.modifiers);
            reputationPanel.SetLayout(layout.reputationIndex, layout.reputationPenaltyIndex, layout.reputationPenaltyRateIndex);
            seasonsPanel.SetLayout(layout.drizzleDurationIndex, layout.clearanceDurationIndex, layout.stormDurationIndex);
            seedPanel.SetLayout(layout.seed);
            biomePanel.SetLayout(layout.biome);
            seasonalEffectsPanel.SetLayout(layout.seasonalEffects, layout.positiveSeasonalEffectsAmount, layout.negativeSeasonalEffectsAmount);
            blightPanel.SetLayout(layout.isBlightActive, layout.blightFootprintIndex, layout.blightCorruptionIndex);
            tradeTownsPanel.SetLayout(layout.tradeTownsFactions);
            goodsPanel.SetLayout(layout.embarkGoods);
            effectsPanel.SetLayout(layout.embarkEffects);
        }

        /// <summary>
        /// Fills the serialized references from the hierarchy. Paths built from LeftPanelPath and
        /// MiddlePanelPath must match the scene.
        /// </summary>
        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(ref reputationPanel);
            this.EnsureComponent(ref seasonsPanel);
            this.EnsureComponent(ref embarkButton, "Content/EmbarkButton");
            this.EnsureComponent(ref closeButton, "Content/CloseButton");
            this.EnsureComponent(ref modifiersPanel, "Content/ModifiersPanel");
            this.EnsureComponent(ref tradeTownsPanel, MiddlePanelPath + "/TradeTowns");
            this.EnsureComponent(ref goodsPanel, MiddlePanelPath + "/EmbarkGoods");
            this.EnsureComponent(ref effectsPanel, MiddlePanelPath + "/EmbarkEffects");
            this.EnsureComponent(ref saveButton, LeftPanelPath + "/Layouts/Save");
            this.EnsureComponent(ref loadButton, LeftPanelPath + "/Layouts/Load");
            this.EnsureComponent(ref biomePanel, LeftPanelPath + "/Biome");
            this.EnsureComponent(ref racesPanel, LeftPanelPath + "/Races");
            this.EnsureComponent(ref seasonalEffectsPanel, LeftPanelPath + "/SeasonalEffects");
            this.EnsureComponent(ref blightPanel, LeftPanelPath + "/Blight");
            this.EnsureComponent(ref difficultyPicker, LeftPanelPath + "/DifficultyPicker");
            this.EnsureComponent(ref seedPanel, LeftPanelPath + "/Seed");
            this.EnsureComponent(ref layoutsPopup, "LayoutsPopup");
            this.EnsureComponent(ref seasonalEffectsPickPopup, "SeasonalEffectsPickPopup");
        }

    }

}
