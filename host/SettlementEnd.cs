// The start (host/): the objects of scene 1 that end a game (the result popup with its progression and score panels and the
// level-up popup) and the blight controller that corrupts the hearth in a storm.
using System.Collections.Generic;
using Rendania.Controller.Buildings;
using Rendania.View.HUD;
using Rendania.View.HUD.Result;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 1: the result popup (won or lost), its menu button goes back to the world map ----
        static void SettlementEnd(GameObject hud)
        {
            var result = Popup<GameResultPopup>(hud, out var content);
            var buttons = Child(content, "Buttons");
            var menu = Child(buttons, "MenuButton");
            Set(result, "menuButton", menu.AddComponent<Button>());
            Set(result, "menuButtonText", Text(menu, "Text"));
            Set(result, "continueButton", Child(buttons, "ContinueButton").AddComponent<Button>());
            Set(result, "headerText", Text(content, "Header"));
            Set(result, "descText", Text(content, "Desc"));
            Set(result, "decisionPopup", Decision(content));
            var main = Child(content, "Main");
            var rect = Child(main, "Result");
            Set(result, "resultRect", rect.AddComponent<RectTransform>());
            Set(result, "sealedBiomeContent", Child(rect, "SealedBiomeContent"));

            var go = Child(content, "ProgressionPanel");
            go.AddComponent<RectTransform>();
            var panel = go.AddComponent<GameProgressionPanel>();
            Set(panel, "expBar", Child(go, "ExpBar").AddComponent<Slider>());
            foreach (var name in new[] { "levelText", "expText", "gainedExpText", "goalsHeader" })
                Set(panel, name, Text(go, char.ToUpper(name[0]) + name.Substring(1)));
            var seals = Child(go, "SealsSlot").AddComponent<SealFragmentsSlot>();
            Set(seals, "counter", Text(seals.gameObject, "Counter"));
            Set(panel, "sealsSlot", seals);
            Set(panel, "rewardsSlots", new List<MetaRewardProgressionSlot> { Slot<MetaRewardProgressionSlot>(go, "RewardSlot") });
            Set(panel, "goalsSlots", new List<GoalProgressionSlot> { Slot<GoalProgressionSlot>(go, "GoalSlot") });
            Set(panel, "metaCurrenciesSlots", new List<MetaCurrencySlot> { CurrencySlot(go) });
            Set(result, "progressionPanel", panel);

            // the score panel beside it (hidden in a tutorial): the total, the difficulty's multiplier, a row a score source
            var score = Child(content, "ScorePanel").AddComponent<GameScorePanel>();
            Set(score, "scoreCounter", Text(score.gameObject, "RewardsHeader"));
            Set(score, "multiplierText", Text(score.gameObject, "Multiplier"));
            var row = Child(score.gameObject, "ScoreSlot").AddComponent<ScoreSlot>();
            Set(row, "label", Text(row.gameObject, "Label"));
            Set(row, "score", Text(row.gameObject, "Score"));
            Set(row, "tooltipTrigger", row.transform.Find("Label").gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(score, "scoreSlots", new List<ScoreSlot> { row });

            // the level-up popup that the progression panel asks for: the new level, the upgrades slot, the level's rewards
            var levelUp = Popup<MetaLevelUpPopup>(hud, out content);
            Set(levelUp, "levelText", Text(content, "LevelText"));
            Set(levelUp, "upgradesSlot", Slot<ProgressionSlot>(content, "Upgrades"));
            Set(levelUp, "closeButton", UIButton(content, "LevelUpCloseButton"));
            Set(levelUp, "rewardsSlots", new List<MetaRewardSlot> { RewardSlot(content) });

            var blight = Child(hud, "BlightController").AddComponent<BlightController>();
            Set(blight, "blightMaterial", new Material((Shader)null));
        }

        // a reward's slot in the level-up and rewards popups, hidden until a reward is shown in it
        static MetaRewardSlot RewardSlot(GameObject content)
        {
            var reward = Child(content, "RewardSlot").AddComponent<MetaRewardSlot>();
            Set(reward, "icon", Child(reward.gameObject, "Icon").AddComponent<Image>());
            Set(reward, "nameText", Text(reward.gameObject, "Name"));
            Set(reward, "amountText", Text(reward.gameObject, "Amount"));
            Set(reward, "unlockParticles", new ParticleSystem[0]);
            reward.gameObject.SetActive(false);
            return reward;
        }

        static T Slot<T>(GameObject parent, string name) where T : ProgressionSlot
        {
            var slot = Child(parent, name).AddComponent<T>();
            Set(slot, "icon", Child(slot.gameObject, "Icon").AddComponent<Image>());
            Set(slot, "amountText", Text(slot.gameObject, "Amount"));
            Set(slot, "unlockParticles", new ParticleSystem[0]);
            slot.gameObject.SetActive(false);
            return slot;
        }
    }
}
