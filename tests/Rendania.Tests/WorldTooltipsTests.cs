using System;
using System.Linq;
using System.Reflection;
using Rendania.Controller;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.WorldMap;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.Goals;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Rendania.Tests
{
    /// <summary>
    /// The world map's tooltips, brought up by the pointer left over a thing (hover): a field to embark from, an upgrade
    /// bought this cycle, in the cycle end's popup, and on the panel of the field that the world event's GoalDecision
    /// opens: its cycle goal, its effect and a caravan's effect; the world's and the meta's states are put back after.
    /// </summary>
    [Collection("Game")]
    public class WorldTooltipsTests : IDisposable
    {
        readonly GameFixture game;
        readonly IDisposable kept;

        public WorldTooltipsTests(GameFixture game)
        {
            this.game = game;
            TheWorldMap.Ensure();
            kept = World.KeptStates();
        }

        public void Dispose() => kept.Dispose();

        static void Play(params string[] lines)
        {
            foreach (var line in lines) Host.Program.Play(line);
        }

        // a view's field, read as the code set it
        static T Field<T>(object view, string name)
        {
            for (var t = view.GetType(); ; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is { } f)
                    return (T)f.GetValue(view);
        }

        // the name and description that the shown tooltip of that kind holds, both found in the texts
        static (string, string) Shown<T>(string name = "nameText", string desc = "descText") where T : Component
        {
            var tooltip = Object.FindObjectOfType<T>();
            Assert.True(tooltip != null && tooltip.gameObject.activeInHierarchy, typeof(T).Name + " is not shown");
            var texts = (Field<TMP_Text>(tooltip, name).text, Field<TMP_Text>(tooltip, desc).text);
            // a text that the data lacks shows as ">key<"
            Assert.All(new[] { texts.Item1, texts.Item2 }, text => Assert.Matches("^[^>]", text));
            return texts;
        }

        static EffectModel Effect(string slot) => Field<EffectModel>(Object.FindObjectsOfType<EffectSlot>().First(s => s.name == slot), "model");

        [Fact]
        public void APointerOverAFieldAnUpgradeAGoalAnEffectAndACaravanFillsItsTooltip()
        {
            var errors = game.Errors.Count;
            var field = WorldController.Instance.WorldServices.WorldMapService.GetField(WorldMapUtils.WorldToCubic(new Vector2(1.86f, 0)));
            Play("hover 1.86 0 0");
            var (biome, difficulty) = Shown<WorldFieldTooltip>();
            Assert.Equal(field.Biome.displayName.Text, biome);
            Assert.Contains(World.Map.GetMinDifficultyFor(field).GetDisplayName(), difficulty);

            MetaController.Instance.MetaServices.MetaStateService.Economy.metaCurrencies["Coins"] = 5;
            Play("click CapitalUpgradesPopupButton", "click CapitalUpgradeSlot", "click UnlockButton", "click CloseButton",
                "click FinishButton", "hover UpgradeSlot");
            var upgrade = World.Settings.GetCapitalUpgrade("HomeUpgrade");
            Assert.Equal((upgrade.displayName.Text, "Level 1"), Shown<CapitalUpgradeTooltip>("nameText", "labelText"));
            Assert.Equal(upgrade.rewards[0].DisplayName, Field<TMP_Text>(Object.FindObjectOfType<CapitalUpgradeTooltipSlot>(), "nameText").text);

            Play("click CycleEndClose", "click WorldEvent(Clone)", "click GoalDecision", "hover GoalSlot");
            var goal = Field<Model.Goals.GoalModel>(Object.FindObjectOfType<StaticGoalSlot>(), "goal");
            Assert.Equal((goal.displayName.Text, goal.Description), Shown<ModelTooltip>());
            Play("hover EffectSlot");
            var effect = Effect("EffectSlot");
            Assert.Equal((effect.DisplayName, effect.Description), Shown<EffectTooltip>());
            Play("hover CaravanEffectSlot");
            effect = Effect("CaravanEffectSlot");
            Assert.Equal((effect.DisplayName, effect.Description), Shown<EffectTooltip>());
            Assert.Empty(game.Errors.GetRange(errors, game.Errors.Count - errors));
        }
    }
}
