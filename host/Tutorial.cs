// The start (host/): the tutorials' objects: in scene 1 the game tutorial's controller, in scene 3 the world tutorial's
// controller, the HUD that starts tutorials 3 and 4, and the capital view and cycle end that its steps wait on; in both
// the tutorial tooltip and the texts that show it.
using System.Collections.Generic;
using System.Linq;
using Rendania.Controller;
using Rendania.Tutorial.Controllers;
using Rendania.Tutorial.Model;
using Rendania.Tutorial.Views;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.Result;
using Rendania.View.Utils;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.CycleEnd;
using Rendania.WorldMap.UI;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using static Rendania.Tutorial.Model.TutorialPhase;

namespace Rendania.Host
{
    public static partial class Program
    {
        // the phases whose text the player reads and closes (TutorialContinue, or any key) before the script goes on
        static readonly TutorialPhase[] GameTutorialTexts =
        {
            CameraControl, Impatience, Reputation, ReputationPick, TimeControl, Wood,
            ResolveLow, ResolveHigh, Needs, NeedsMany, Farm, Tut2Goal,
            HostilityGeneral, HostilityLevels, HostilityManage, SeasonalEffectsActivation, SeasonalEffectsLevels, Tut3Goal,
            Rainpunk, InstallingEngines, UsingEngines, RainpunkPrice, BlightrotGrowth, Tut4Goal,
        };

        static readonly TutorialPhase[] WorldTutorialTexts =
        {
            WorldIntro, CapitalUpgrade, CycleIntro, CyclePreFinish, SealsGoal, EmbarkIntro, EmbarkCaravans,
            EmbarkDifficulty, EmbarkPoints, WorldCTA,
        };

        // ---- scene 1: the game tutorial's controller, its tooltip and texts ----
        static void TutorialGame(GameObject hud)
        {
            Child(hud, "GameTutorialController").AddComponent<GameTutorialController>();
            TutorialTexts<TutorialText>(hud, GameTutorialTexts);
        }

        // ---- scene 3: the world tutorial's controller, its tooltip and texts, the HUD whose slots start tutorial games ----
        static void TutorialWorld(GameObject hud)
        {
            Child(hud, "WorldTutorialController").AddComponent<WorldTutorialController>();
            TutorialTexts<WorldTutorialText>(hud, WorldTutorialTexts);

            var go = Ui<RectTransform>(hud, "WorldTutorialsHUD").gameObject;
            var tutorials = go.AddComponent<WorldTutorialsHUD>();
            var panel = Ui<AnimatedPanel>(go, "Panel");
            Set(panel, "positionTarget", panel.GetComponent<RectTransform>());
            Set(panel, "scaleTarget", panel.GetComponent<RectTransform>());
            Set(tutorials, "panel", panel);
            Set(tutorials, "button", Ui<Button>(go, "TutorialsButton"));
            Set(tutorials, "buttonIcon", Ui<Image>(go, "Icon"));
            Set(tutorials, "slots", Enumerable.Range(1, 4).Select(n =>
            {
                var slot = Ui<WorldTutorialsHUDSlot>(panel.gameObject, "Tutorial" + n);
                Set(slot, "label", Text(slot.gameObject, "Label"));
                Set(slot, "button", slot.gameObject.AddComponent<Button>());
                Set(slot, "completedMarker", Child(slot.gameObject, "Completed Marker"));
                Set(slot, "trigger", slot.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
                return slot;
            }).ToList());

            // the capital view that the capital field opens and CapitalCloseButton closes (the step after the upgrade)
            var transition = Child(hud, "WorldTransitionController").AddComponent<WorldTransitionController>();
            Set(transition, "worldParent", Child(hud, "World"));
            var capital = Child(hud, "Capital");
            Set(transition, "capitalParent", capital);
            Set(transition, "transitionAnimator", Child(hud, "TransitionOverlay").AddComponent<Animator>());
            var capitalHud = capital.AddComponent<CapitalHUD>();
            Set(capitalHud, "levelText", Text(capital, "LevelText"));
            Set(capitalHud, "expText", Text(capital, "ExpText"));
            Set(capitalHud, "closeButton", Ui<Button>(capital, "CapitalCloseButton"));

            // the cycle's end: FinishButton's popup, confirmed by CycleEndConfirm, plays the director that asks for a new map
            var cycleEnd = Popup<WorldCycleEndPopup>(hud, out var content);
            Set(cycleEnd, "closeButton", Ui<Button>(content, "CycleEndClose"));
            Set(cycleEnd, "confirmButton", Ui<Button>(content, "CycleEndConfirm"));
            Set(cycleEnd, "desc", Text(content, "Desc"));
            var level = Ui<WorldCycleEndLevelPanel>(content, "ExpPanel");
            Set(level, "gainedExp", Text(level.gameObject, "GainedExp"));
            Set(level, "level", Text(level.gameObject, "Level"));
            Set(level, "progressBar", Ui<Slider>(level.gameObject, "ProgressBar"));
            Set(cycleEnd, "levelPanel", level);
            var preview = Ui<CapitalUpgradePreviewSlot>(content, "UpgradeSlot");
            Set(preview, "icon", Ui<Image>(preview.gameObject, "Icon"));
            Set(cycleEnd, "slots", new List<CapitalUpgradePreviewSlot> { preview });
            // the seal contracts that the next map is generated with: a toggle a seal, locked until the world config's
            // seal is won
            var contracts = Ui<SealContractsPanel>(content, "SealContractsPanel");
            var locked = Ui<RectTransform>(contracts.gameObject, "Locked").gameObject;
            Set(contracts, "lockedContent", locked);
            Set(contracts, "trigger", locked.AddComponent<SimpleTooltipRemoteTrigger>());
            var contract = Ui<SealContractSlot>(contracts.gameObject, "SealContractSlot");
            var toggle = Ui<ToggleButton>(contract.gameObject, "ContractToggle");
            Set(toggle, "button", toggle.gameObject.AddComponent<Button>());
            Set(toggle, "checkmark", Child(toggle.gameObject, "Checkmark"));
            Set(contract, "toggle", toggle);
            Set(contract, "icon", Ui<Image>(contract.gameObject, "Icon"));
            Set(contract, "label", Text(contract.gameObject, "Label"));
            Set(contract, "trigger", contract.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(contracts, "slots", new List<SealContractSlot> { contract });
            var director = Child(hud, "CycleEndDirector");
            Set(director.AddComponent<CycleEndDirector>(), "playable", director.AddComponent<PlayableDirector>());
            var overlay = Child(hud, "OverlayCamera");
            Set(overlay.AddComponent<CameraRegister>(), "cam", overlay.AddComponent<Camera>());
        }

        // the tooltip, registered by its TooltipsRegister, and the texts that show it, one trigger a phase
        static void TutorialTexts<T>(GameObject hud, TutorialPhase[] phases) where T : TutorialText
        {
            var tooltips = Ui<TooltipsRegister>(hud, "TutorialTooltips").gameObject;
            var tooltip = Ui<TutorialTooltip>(tooltips, "TutorialTooltip");
            var content = Child(tooltip.gameObject, "Content");
            Set(tooltip, "canvasGroup", tooltip.gameObject.AddComponent<CanvasGroup>());
            Set(tooltip, "button", Ui<Button>(content, "TutorialContinue"));
            var typer = Ui<TextTyper>(content, "Text");
            Set(typer, "textMesh", typer.gameObject.AddComponent<TMPro.TextMeshProUGUI>());
            Set(tooltip, "textTyper", typer);
            tooltip.gameObject.SetActive(false);

            var texts = Ui<T>(hud, "TutorialText");
            Set(texts, "triggers", phases.Select(phase => new TutorialTextTrigger
            {
                textsKeys = new[] { "Tutorial_" + phase },
                buttonEnabled = !ScriptedPhases.Contains(phase),
                showDelay = ShowDelays.TryGetValue(phase, out var delay) ? delay : 0,
                showOn = phase,
            }).ToArray());
        }

        // the texts shown once the script waits for them to close: the delays that TutorialsConfig gives it before
        static readonly Dictionary<TutorialPhase, float> ShowDelays = new()
            { [ResolveLow] = 3, [ResolveHigh] = 8, [Needs] = 8, [WorldIntro] = 2, [SealsGoal] = 2 };

        // the phases that wait on what the player does, not on the closed text
        static readonly TutorialPhase[] ScriptedPhases =
            { CameraControl, ReputationPick, TimeControl, InstallingEngines, CapitalUpgrade, CyclePreFinish, EmbarkIntro };
    }
}
