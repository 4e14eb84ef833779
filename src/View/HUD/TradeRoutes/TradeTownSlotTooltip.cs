/*
 * A hover tooltip for a town card. Show stores the town state and fills in the name, the biome's
 * town type, the standing label and level, progress toward the next level, the faction and the
 * distance. It then animates in next to the given rect. A static town name is treated as a text
 * key and passed through GetText.
 */
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.UI;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.TradeRoutes
{
    public class TradeTownSlotTooltip : Tooltip
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text typeText;
        [SerializeField] TMP_Text standingText;
        [SerializeField] TMP_Text progressText;
        [SerializeField] TMP_Text factionText;
        [SerializeField] TMP_Text distanceText;

        TradeTownState state;

        public void Show(RectTransform rect, TradeTownState state)
        {
            this.state = state;
            SetUpTexts();
            AnimateShow(rect, null);
        }

        void SetUpTexts()
        {
            nameText.text = state.hasStaticName ? GetText(state.townName) : state.townName;
            typeText.text = MB.Settings.GetBiome(state.biome).townName.Text;
            standingText.text = GetText("GameUI_TradeRoutesPopup_TownTooltip_Level_Text", GameMB.TradeRoutesService.GetStandingLabelFor(state), state.standingLevel);
            progressText.text = GetProgressText();
            factionText.text = GetFactionText();
            distanceText.text = state.distance.ToString();
        }

        string GetProgressText()
        {
            // At max standing a fixed text replaces the progress. Otherwise the current and needed
            // values are shown, for example 30 and 120, together with the trade currency's name
            // and icon.
            if (state.isMaxStanding) return GetText("GameUI_TradeRoutesPopup_TownTooltip_Progress_Max");
            return GetText("GameUI_TradeRoutesPopup_TownTooltip_Progress_Text",
                state.currentStandingValue, state.valueForLevelUp, MB.Settings.tradeCurrency.GetNameWithIcon());
        }

        string GetFactionText()
        {
            // A town with no faction shows "-" instead of a faction name.
            if (state.faction.IsNone()) return "-";
            return MB.Settings.GetFaction(state.faction).displayName.Text;
        }

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Name");
            this.EnsureComponent(typeText, out typeText, "Type/Value");
            this.EnsureComponent(standingText, out standingText, "Standing/Value");
            this.EnsureComponent(progressText, out progressText, "Progress/Value");
            this.EnsureComponent(factionText, out factionText, "Faction/Value");
            this.EnsureComponent(distanceText, out distanceText, "Distance/Value");
        }

        #endregion
    }
}
