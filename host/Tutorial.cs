// The start (host/): the tutorials' objects: in scene 1 the game tutorial's controller, in scene 3 the world tutorial's
// controller and the HUD that starts tutorials 3 and 4; in both the tutorial tooltip and the texts that show it.
using System.Linq;
using Rendania.Controller;
using Rendania.Tutorial.Controllers;
using Rendania.Tutorial.Model;
using Rendania.Tutorial.Views;
using Rendania.View;
using UnityEngine;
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
                showOn = phase,
            }).ToArray());
        }

        // the phases that wait on what the player does, not on the closed text
        static readonly TutorialPhase[] ScriptedPhases =
            { CameraControl, ReputationPick, TimeControl, InstallingEngines, CapitalUpgrade, CyclePreFinish, EmbarkIntro };
    }
}
