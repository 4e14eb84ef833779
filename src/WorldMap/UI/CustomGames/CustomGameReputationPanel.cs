/*
 * Three option sliders (reputation to win, penalty to lose and penalty rate), each backed by an
 * option list in customGameConfig. SetUp puts every slider on its configured default index. The
 * getters map a slider's picked index back into its option list and return that option's amount.
 * The reputation index also selects the blueprints config, so blueprintsConfigs is read in step
 * with reputationOptions. Index getters and SetLayout save and restore the three positions.
 */
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.Services;
using Rendania.View;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames {
    public class CustomGameReputationPanel : MB {

        [SerializeField] FloatOptionsSliderPanel reputation;
        [SerializeField] FloatOptionsSliderPanel penalty;
        [SerializeField] FloatOptionsSliderPanel penaltyRate;

        CustomGameConfig Config => MB.Settings.customGameConfig;

        public void SetUp() {
            SetUpSliders();
        }

        void SetUpSliders() {
            reputation.SetUp(Config.reputationOptions, Config.reputationDefaultIndex, null);
            penalty.SetUp(Config.reputationPenaltyOptions, Config.reputationPenaltyDefaultIndex, null);
            penaltyRate.SetUp(Config.reputationPenaltyRateOptions, Config.reputationPenaltyRateDefaultIndex, null);
        }

        public void SetLayout(int reputationIndex, int reputationPenaltyIndex, int reputationPenaltyRateIndex) {
            reputation.SetIndex(reputationIndex);
            penalty.SetIndex(reputationPenaltyIndex);
            penaltyRate.SetIndex(reputationPenaltyRateIndex);
        }

        public int GetReputationToWin() {
            // The option amount is rounded to a whole number, so an amount of 17.6 becomes 18.
            return Config.reputationOptions[reputation.GetPickedIndex()].amount.RoundToInt();
        }

        public int GetReputationPenaltyToLoose() {
            return Config.reputationPenaltyOptions[penalty.GetPickedIndex()].amount.RoundToInt();
        }

        public float GetReputationPenaltyPerSec() {
            // Unlike the other two settings, the rate is returned as a float without rounding.
            return Config.reputationPenaltyRateOptions[penaltyRate.GetPickedIndex()].amount;
        }

        public string GetPickedBlueprintsConfig() {
            // Indexed by the reputation slider, not a slider of its own, so blueprintsConfigs
            // needs an entry for every reputation option index.
            return Config.blueprintsConfigs[reputation.GetPickedIndex()].Name;
        }

        public int GetReputationIndex() {
            return reputation.GetPickedIndex();
        }

        public int GetReputationPenaltyIndex() {
            return penalty.GetPickedIndex();
        }

        public int GetReputationPenaltyRateIndex() {
            return penaltyRate.GetPickedIndex();
        }

        void EditorSetUp() {
            this.EnsureComponent(ref reputation, CustomGamePopup.LeftPanelPath + "/Reputation");
            this.EnsureComponent(ref penalty, CustomGamePopup.LeftPanelPath + "/ReputationPenalty");
            this.EnsureComponent(ref penaltyRate, CustomGamePopup.LeftPanelPath + "/ReputationPenaltyRate");
        }

    }

}
