/*
 * Fills the world-map field panel with a field's summary: biome texts and icons, reputation goals,
 * possible experience, seal rewards, meta currencies, deposit and tree goods, and the
 * negative-modifier count. SetUp stores the field and difficulty, runs AdjustToDifficulty for
 * everything that depends on difficulty, then fills the parts that depend only on the field.
 * AdjustToDifficulty is public so a difficulty change can refresh just its part, but it still
 * reads the stored field, so SetUp must have run once. Tooltips receive delegates rather than
 * strings, so their text is built when they are hovered.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Rendania.WorldMap.UI.FieldPanel
{
    public class SummaryPanel : WorldMB
    {
        [SerializeField]
        Image townIcon;
        [SerializeField]
        TMPro.TMP_Text descText, sizeText, diffText, soilText, townName, expCounter, reputationPoints, reputationPenaltyPoints;
        [SerializeField]
        Image diffIcon;
        [SerializeField]
        Image sealIcon;
        [SerializeField]
        SimpleTooltipRemoteTrigger sealTooltipTrigger;
        [SerializeField]
        SealFragmentsSlot fragmentsSlot;
        [SerializeField]
        NegativeModifierRewardsSlot negativeModifierRewardsSlot;
        [SerializeField]
        TooltipTrigger difficultyTooltipTrigger;
        [SerializeField]
        SimpleTooltipRemoteTrigger townTooltipTrigger, reputationTooltipTrigger, reputationPenaltyTooltipTrigger;
        [SerializeField]
        List<WorldFieldResourceSlot> resourceSlots;
        [SerializeField]
        List<WorldFieldResourceSlot> foodSlots;
        [SerializeField]
        List<MetaCurrencySlot> metaCurrenciesSlots;

        /// <summary>
        /// Set by SetUp and read by the refresh and tooltip methods, which therefore need SetUp to
        /// have run.
        /// </summary>
        WorldField field;
        DifficultyModel difficulty;

        BiomeModel Biome => field.Biome;


        /// <summary>
        /// Hovering the difficulty icon shows and hides the difficulty tooltip, and AddTo disposes
        /// these subscriptions when this object is destroyed. The seal tooltip gets GetSealDesc as
        /// a callback, so its text is built at hover time.
        /// </summary>
        void Start()
        {
            difficultyTooltipTrigger.OnPointerEnter
                .Subscribe( _ => ShowDifficultyTooltip() )
                .AddTo( this );
            difficultyTooltipTrigger.OnPointerExit
                .Subscribe( _ => HideDifficultyTooltip() )
                .AddTo( this );
            sealTooltipTrigger.SetUp( GetSealDesc );
        }

        /// <summary>
        /// Difficulty-dependent parts go first through AdjustToDifficulty, while resources, seal,
        /// modifier count and trees depend only on the field.
        /// </summary>
        public void SetUp( WorldField field, DifficultyModel difficulty )
        {
            this.field = field;
            this.difficulty = difficulty;

            AdjustToDifficulty( difficulty );
            SetUpResources();
            SetUpSeal();
            SetUpNegativeModifierRewards();
            SetUpTrees();
        }

        public void AdjustToDifficulty( DifficultyModel difficulty )
        {
            this.difficulty = difficulty;
            SetUpCurrencies();
            SetUpTexts();
            SetUpFragments();
            SetUpIcons();
            SetUpTooltips();
        }

        void SetUpTexts()
        {
            // Both counters come from the biome's reputation config for the chosen difficulty, so
            // they change with the difficulty.
            reputationPoints.text = GetConfig().reputationToWin.ToString();
            reputationPenaltyPoints.text = GetConfig().reputationPenaltyToLoose.ToString();
            descText.SetText( Biome.description );
            sizeText.SetText( Biome.size );
            soilText.SetText( Biome.soilGrade );
            townName.SetText( Biome.townName );
            diffText.SetText( difficulty.GetDisplayName() );
            // The key is filled with the rounded experience estimate from GetPossibleExpPoints.
            expCounter.text = GetText( "WorldUI_FieldPanel_ExpCounter", GetPossibleExpPoints() );
        }

        void SetUpFragments()
        {
            fragmentsSlot.SetUp( difficulty.sealFramentsForWin );
        }

        void SetUpNegativeModifierRewards()
        {
            negativeModifierRewardsSlot.SetUp( field );
        }

        void SetUpSeal()
        {
            // Only the world's sealed biome shows a seal. For any other biome the icon's parent is
            // hidden and the seal lookup is skipped.
            if ( Biome != MB.Settings.worldConfig.sealedBiome )
            {
                sealIcon.SetParentActive( false );
                return;
            }

            sealIcon.sprite = MB.WorldStateService.GetNearbySeal( field.CubicPos ).icon;
            sealIcon.SetParentActive( true );
        }

        /// <summary>
        /// True when no seal was ever completed, or when the highest won seal has a lower
        /// difficulty index than the seal near this field. An equal or higher index gives false.
        /// </summary>
        bool IsHigherSeal()
        {
            if ( !WorldSealsService.WasAnySealEverCompleted() )
                return true;

            return WorldSealsService.GetHighestWonSeal().difficulty.index < MB.WorldStateService.GetNearbySeal( field.CubicPos ).difficulty.index;
        }

        /// <summary>
        /// Currency slots are filled in the order MetaEconomyService returns them for this position
        /// and difficulty. At the end, count equals the number of currencies, which is also the
        /// index of the first slot left unfilled, and that value is what HideRest receives.
        /// </summary>
        void SetUpCurrencies()
        {
            var count = 0;
            foreach ( var currency in MetaEconomyService.GetCurrenciesFor( field.CubicPos, difficulty ) )
                GetOrCreate( metaCurrenciesSlots, count++ ).SetUp( currency, false );

            HideRest( metaCurrenciesSlots, count );
        }

        void SetUpIcons()
        {
            townIcon.sprite = Biome.icon;
            diffIcon.sprite = difficulty.icon;
        }

        /// <summary>
        /// Uses the same fill pattern as the currencies, over the biome's deposit goods.
        /// resourceSlots and foodSlots are separate lists.
        /// </summary>
        void SetUpResources()
        {
            var count = 0;
            foreach ( var good in Biome.GetDepositsGoods() )
                GetOrCreate( resourceSlots, count++ ).SetUp( good );

            HideRest( resourceSlots, count );
        }

        void SetUpTrees()
        {
            var count = 0;
            foreach ( var good in Biome.GetTreesGoods() )
                GetOrCreate( foodSlots, count++ ).SetUp( good );

            HideRest( foodSlots, count );
        }

        /// <summary>
        /// Multiplies reputationToWin by the biome's exp ratio and the difficulty's multiplier,
        /// then rounds: 12 × 1.5 × 1.2 = 21.6, which becomes 22.
        /// </summary>
        int GetPossibleExpPoints()
        {
            return Mathf.RoundToInt(
                GetConfig().reputationToWin
                * Biome.reputationToExpWinRatio
                * difficulty.expMultiplier );
        }

        /// <summary>
        /// The town delegates are bound to the current biome's text objects, while the reputation
        /// delegates read the config again on each hover.
        /// </summary>
        void SetUpTooltips()
        {
            townTooltipTrigger.SetUp(
                Biome.townName.GetText,
                Biome.townDescription.GetText );
            reputationTooltipTrigger.SetUp(
                GetReputationTooltipHeader,
                GetReputationTooltipDesc );
            reputationPenaltyTooltipTrigger.SetUp(
                GetReputationPenaltyTooltipHeader,
                GetReputationPenaltyTooltipDesc );
        }

        string GetReputationTooltipHeader()
            => GetText( "WorldUI_FieldPanel_ReputationTooltip_Header" );

        string GetReputationTooltipDesc()
            => GetText( "WorldUI_FieldPanel_ReputationTooltip_Description", GetConfig().reputationToWin );

        string GetReputationPenaltyTooltipHeader()
            => GetText( "WorldUI_FieldPanel_ReputationPenaltyTooltip_Header" );

        string GetReputationPenaltyTooltipDesc()
            => GetText( "WorldUI_FieldPanel_ReputationPenaltyTooltip_Description", GetConfig().reputationPenaltyToLoose );

        void ShowDifficultyTooltip()
        {
            // The null check means hovering does nothing when no DifficultyTooltip is returned.
            GetTooltip()?
                .Show(
                    diffIcon.rectTransform,
                    GetTooltipSettings(),
                    difficulty,
                    field.Biome,
                    true );
        }

        void HideDifficultyTooltip()
            => GetTooltip()?.Hide( diffIcon.rectTransform );

        DifficultyTooltip GetTooltip()
            => MB.TooltipsService.Get<DifficultyTooltip>();

        /// <summary>
        /// Reputation rules come from the biome's per-difficulty data, looked up with the selected
        /// difficulty.
        /// </summary>
        BiomeReputationConfig GetConfig()
            => Biome.difficulty.GetDataFor( difficulty ).reputation;

        /// <summary>
        /// Reads the settings of a TooltipSettingsOverride on the difficulty icon, if one is
        /// attached.
        /// </summary>
        TooltipSettings GetTooltipSettings()
            => diffIcon.GetComponent<TooltipSettingsOverride>()?.settings;

        /// <summary>
        /// Always starts with the seal rewards percentage, and appends the period character and the
        /// bonus-years line only when IsHigherSeal is true.
        /// </summary>
        string GetSealDesc()
        {
            if ( !IsHigherSeal() )
                return GetMetaRewardsText();

            return $"{GetMetaRewardsText()}{GetPeriodChar()} {GetYearsText()}";
        }

        string GetMetaRewardsText()
            => GetText( "WorldUI_FieldTooltip_Seal_Rewards", GetRewardsForSeal() );

        string GetRewardsForSeal()
            => MB.TextsService.GetPercentage( MB.WorldStateService.GetNearbySeal( field.CubicPos ).rewardsMultiplier.RoundToPerc() );

        /// <summary>
        /// The years shown are the nearby seal's bonusYearsPerCycle minus GetBonusGamesPerCycle, so
        /// 3 and 1 give 2.
        /// </summary>
        string GetYearsText()
            => GetText( "WorldUI_FieldPanel_ConsequenceDesc", MB.WorldStateService.GetNearbySeal( field.CubicPos ).bonusYearsPerCycle - MB.WorldStateService.GetBonusGamesPerCycle() );


        /// <summary>
        /// Binds each field to a child found by path, and the difficulty icon and its tooltip
        /// trigger share one object.
        /// </summary>
        private void EditorSetUp()
        {
            this.EnsureComponent( townIcon, out townIcon, "Rewards/Town" );
            this.EnsureComponent( descText, out descText, "Desc/Text" );
            this.EnsureComponent( sizeText, out sizeText, "Conditions/MapSize/Text" );
            this.EnsureComponent( diffText, out diffText, "Conditions/Difficulty/Text" );
            this.EnsureComponent( soilText, out soilText, "Soil/Text" );
            this.EnsureComponent( townName, out townName, "Rewards/Town/Label" );
            this.EnsureComponent( expCounter, out expCounter, "Rewards/Exp/Counter" );
            this.EnsureComponent( fragmentsSlot, out fragmentsSlot, "Rewards/Fragments" );
            this.EnsureComponent( negativeModifierRewardsSlot, out negativeModifierRewardsSlot, "Content/Rewards/ModifierRewards" );
            this.EnsureComponent( sealIcon, out sealIcon, "Rewards/Seal/Icon" );
            this.EnsureComponent( sealTooltipTrigger, out sealTooltipTrigger, "Rewards/Seal" );
            this.EnsureComponent( reputationPoints, out reputationPoints, "Conditions/Reputation/Reputation/Counter" );
            this.EnsureComponent( reputationPenaltyPoints, out reputationPenaltyPoints, "Conditions/Reputation/Penalty/Counter" );
            this.EnsureComponent( diffIcon, out diffIcon, "Content/SummaryContent/Conditions/Difficulty/Icon" );
            this.EnsureComponent( difficultyTooltipTrigger, out difficultyTooltipTrigger, "Content/SummaryContent/Conditions/Difficulty/Icon" );
            this.EnsureComponent( townTooltipTrigger, out townTooltipTrigger, "Rewards/Town/TooltipArea" );
            this.EnsureComponent( reputationTooltipTrigger, out reputationTooltipTrigger, "Conditions/Reputation/Reputation/TooltipTrigger" );
            this.EnsureComponent( reputationPenaltyTooltipTrigger, out reputationPenaltyTooltipTrigger, "Conditions/Reputation/Penalty/TooltipTrigger" );
            this.EnsureArray( resourceSlots, out resourceSlots, "ModifiersContent/Resources", 1 );
            this.EnsureArray( foodSlots, out foodSlots, "ModifiersContent/Food", 1 );
            this.EnsureArray( metaCurrenciesSlots, out metaCurrenciesSlots, null, 1 );
        }
    }
}
