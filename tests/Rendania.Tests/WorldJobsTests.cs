/*
 * Plays the world map's jobs in process on the shared game: event popups and their rewards,
 * picking a sealed field, the wiki, capital upgrades, the home NPC and a pending capital refund.
 * Each test feeds input lines to Host.Program.Play and checks popups with Shown, or checks the
 * state directly. Each test instance snapshots the world events, fragments and coins when it is
 * built. Dispose puts those back, clears what the tests add to the meta and cycle state, and
 * pushes a map refresh, so tests can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Services;
using Rendania.Tools.Runtime;
using Rendania.Tutorial.Model;
using Rendania.View.HUD;
using Rendania.WorldMap;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.UI.FieldPanel;
using UniRx;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// The world map's jobs typed as the player does, in process: a new profile's world map hands over to the tutorial
    /// (scene 4, not described), and a returning player's save stops on the tutorial data, so the host can't reach them yet.
    /// </summary>
    [Collection("Game")]
    public class WorldJobsTests : IDisposable
    {
        /// <summary>
        /// The meta and cycle state are read fresh through the controllers on every access, so they
        /// follow a reload.
        /// </summary>
        static IMetaStateService Meta => MetaController.Instance.MetaServices.MetaStateService;
        static CycleState Cycle => World.State.cycle;
        /// <summary>
        /// Reads as 0 when the profile has no Coins entry.
        /// </summary>
        static int Coins => Meta.Economy.metaCurrencies.GetValueOrDefault("Coins");
        /// <summary>
        /// Field initializers run before the constructor's body, so these snapshots are taken
        /// before TheWorldMap.Ensure. The dictionary is a new copy of the entries, so removals made
        /// by a test don't reach it.
        /// </summary>
        readonly Dictionary<Vector3Int, WorldEventState> events = new(World.State.worldEvents);
        readonly (int, int) fragments = (Cycle.sealFragments, Cycle.totalSealFragments);
        readonly int coins = Coins;

        public WorldJobsTests(GameFixture game) => TheWorldMap.Ensure();

        public void Dispose()
        {
            // The world map is ensured first, so that the restored values land in the cycle and
            // meta state read after any reload a test made.
            TheWorldMap.Ensure();
            (Cycle.sealFragments, Cycle.totalSealFragments) = fragments;
            Meta.Economy.metaCurrencies["Coins"] = coins;
            Cycle.finishedEvents.Clear();
            Cycle.eventsToReward.Clear();
            // The copy is assigned back, which returns an event that a decision removed.
            World.State.worldEvents = events;
            Meta.Capital.unlockedUpgrades.Clear();
            Meta.Perks.homeEnbabled = false;
            Meta.Narration.handType = -1;
            Meta.Narration.topics.Remove("Welcome");
            Meta.Narration.topics.Remove("EventTalk");
            Meta.Rewards.activeRewards.Remove("HomeUnlock");
            // Signals the map's debug refresh subject once the state is put back.
            WorldController.Instance.WorldServices.WorldBlackboardService.MapDebugRefreshRequested.OnNext(Unit.Default);
        }

        static void Play(params string[] lines)
        {
            foreach (var line in lines) Host.Program.Play(line);
        }

        /// <summary>
        /// Looks for the first transform with that name; a missing object or a missing Content
        /// child yields false through the == true.
        /// </summary>
        static bool Shown(string popup)
            => UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == popup)?.Find("Content")?.gameObject.activeSelf == true;

        static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

        [Fact]
        public void ClickedEventOpensItsPopupAndItsDecisionGivesTheRewardsAndRemovesIt()
        {
            // The field is taken before the decision, since the decision removes the event's
            // object.
            var field = Find<WorldEvent>().state.field;
            Play("click WorldEvent(Clone)");
            Assert.True(Shown("WorldEventPopup"));
            Play("click Decision");
            Assert.False(Shown("WorldEventPopup"));
            // The decision pays 2 fragments and 3 coins over the snapshot.
            Assert.Equal((fragments.Item1 + 2, coins + 3), (Cycle.sealFragments, Coins));
            Assert.False(World.State.worldEvents.ContainsKey(field));
            Assert.Null(Find<WorldEvent>());
            Assert.Contains("Event1", Cycle.finishedEvents);
        }

        [Fact]
        public void EventRewardsWonInAGameAreShownOnTheNextMapAndApplyOnce()
        {
            // A result for Event1's second decision is queued as if won in a game; quitting and
            // loading rebuilds the map, and the wait lets the rewards popup open.
            Cycle.eventsToReward.Add(new WorldEventResult { model = "Event1", decisionIndex = 1 });
            Play("click QuitWorldButton", "click LoadGameButton", "wait 1.1");
            Assert.True(Shown("WorldEventRewardsPopup"));
            Play("click CancelButton");
            Assert.Equal(fragments.Item1 + 2, Cycle.sealFragments);
            Assert.Empty(Cycle.eventsToReward);
            // A second reload shows no popup and leaves the fragments at +2, so the rewards are
            // paid once.
            Play("click QuitWorldButton", "click LoadGameButton", "wait 1.1");
            Assert.False(Shown("WorldEventRewardsPopup"));
            Assert.Equal(fragments.Item1 + 2, Cycle.sealFragments);
        }

        [Fact]
        public void SealedFieldIsPickedForItsGameOnlyWithTheSealsFragmentsAndItsPanelTellsTheSealsBonusYear()
        {
            var seal = World.State.seals.Values.First();
            // The first in-bounds, playable neighbour of the first seal.
            var field = Constants.CubicDirections.Select(d => seal.field + d).First(f => World.Map.InBounds(f) && World.Map.IsPlayable(f));
            var picked = new List<WorldField>();
            var blackboard = WorldController.Instance.WorldServices.WorldBlackboardService;
            using var _ = blackboard.OnPlayableFieldClicked.Subscribe(picked.Add);
            // With 1 fragment the click is ignored; at 2 the field is picked, so 2 is the seal's
            // price here.
            Cycle.sealFragments = 1;
            blackboard.OnFieldClicked.OnNext(field);
            Assert.Empty(picked);
            Cycle.sealFragments = 2;
            blackboard.OnFieldClicked.OnNext(field);
            Assert.Equal(field, Assert.Single(picked).CubicPos);
            // the field panel's seal tooltip tells the seal's bonus year a cycle, which no seal won yet gives
            Assert.Equal("Seal1", seal.model);
            Play("wait 0.5");
            // The panel's tooltip trigger and its description source are private, so they are read
            // by reflection.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var trigger = typeof(SummaryPanel).GetField("sealTooltipTrigger", flags).GetValue(UnityEngine.Object.FindObjectOfType<SummaryPanel>());
            var desc = (Func<string>)typeof(SimpleTooltipRemoteTrigger).GetField("descSource", flags).GetValue(trigger);
            Assert.EndsWith(" +1 years in every cycle.", desc());
            Play("click CancelButton", "wait 1");
        }

        [Fact]
        public void WorldMenuOpensTheWikiWhichCloses()
        {
            Play("click WorldMenuButton", "click WorldWiki");
            Assert.True(Shown("WikiPopup"));
            Play("click CloseButton", "click WorldMenuClose");
            Assert.False(Shown("WikiPopup"));
        }

        [Fact]
        public void CapitalUpgradeBoughtInItsPopupIsPaidAndUnlocksTheHome()
        {
            // Starting from 5 coins and ending at 2 means the upgrade costs 3.
            Meta.Economy.metaCurrencies["Coins"] = 5;
            Play("click CapitalUpgradesPopupButton", "click CapitalUpgradeSlot", "click UnlockButton");
            // beside the upgrades, the summary of the meta perks: a row a perk, the cornerstone rerolls of level 1's reward at +1
            var rows = Find<WorldMap.UI.MetaPerksSummaryPanel>().GetComponentsInChildren<View.HUD.LabelValueSlot>()
                .Select(r => string.Join(" ", r.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text))).ToList();
            // The panel holds 26 perk rows; row 11 is the cornerstone rerolls at +1.
            Assert.Equal(26, rows.Count);
            Assert.Equal(("Blueprints to choose from +0", "Caravans to choose from +0"), (rows[0], rows[3]));
            Assert.EndsWith("CornerstoneReroll< +1", rows[11]);
            Play("click CloseButton");
            Assert.Contains("HomeUpgrade", Meta.Capital.unlockedUpgrades);
            Assert.Equal(2, Coins);
            Assert.True(Meta.Perks.homeEnbabled);
        }

        [Fact]
        public void HomeNPCOpensWithTheBestTopicAndItsDialogueEndsTheTalk()
        {
            // Home is enabled and Event1 is finished, so the reload offers the event talk as its
            // topic.
            Meta.Perks.homeEnbabled = true;
            Cycle.finishedEvents.Add("Event1");
            Play("click QuitWorldButton", "click LoadGameButton", "click HomePopupButton");
            // The gender pick opens first, and the home only opens after a slot is picked.
            Assert.True(Shown("GenderPickPopup"));
            Play("click GenderPickSlot");
            Assert.True(Shown("HomePopup"));
            Assert.Equal(">NPC_EventTalkDialogue<", Find<View.TextTyper>().GetComponentInChildren<TMPro.TMP_Text>().text);
            Play("click Dialogue");
            Assert.False(Shown("HomePopup"));
            // After the dialogue, the topics hold only EventTalk.
            Assert.Equal(new[] { "EventTalk" }, Meta.Narration.topics.Keys);
        }

        [Fact]
        public void NarrationTopicShowsThatTopicInTheHome()
        {
            NarrationRuntimeTools.ShowTopic("Welcome");
            DebugModes.Narration = false;
            Assert.True(Shown("HomePopup"));
            Assert.Equal(">NPC_WelcomeDialogue<", Find<View.TextTyper>().GetComponentInChildren<TMPro.TMP_Text>().text);
            Play("click Dialogue");
        }

        [Fact]
        public void PendingCapitalRefundHoldsMetaLoadingUntilItsNoticeIsConfirmedAndIsPaidOnce()
        {
            // An unlocked upgrade with a recorded price of 4 coins; the test expects the reload to
            // refund it.
            Meta.Capital.unlockedUpgrades.Add("Gone");
            Meta.Capital.unlockedUpgradesPrices["Gone"] = new[] { new MetaCurrency("Coins", 4) };
            Meta.Tutorial.persistentPhase = Meta.Tutorial.phase = TutorialPhase.None;
            Play("click QuitWorldButton");
            // The meta controller is destroyed, so that the menu load below builds the meta
            // services again.
            MetaController.Instance.DestroyController();
            var main = MainController.Instance;
            main.LoadTransition().ContinueWith(main.LoadMenu).Forget();
            Assert.True(Engine.RunUntil(() => Shown("CapitalSaveSupportPopup"), 10_000));
            // The predicate never holds, so this runs a fixed span, to show that loading stays
            // held while the notice is open.
            Engine.RunUntil(() => false, 60);
            Assert.False(MetaController.Instance.MetaServices.Loaded);
            Play("click Confirm");
            Assert.True(MetaController.Instance.MetaServices.Loaded);
            // The 4 coins are paid once, the refund list is emptied and the upgrade is removed.
            Assert.Equal(coins + 4, Coins);
            Assert.Empty(Meta.Capital.upgradesRefunds);
            Assert.DoesNotContain("Gone", Meta.Capital.unlockedUpgrades);
        }
    }
}
