/*
 * One slot of the harvest-marking HUD. Each slot stands for a natural resource, or for cancelling
 * marks when isCancel is set, and reports clicks or its keyboard shortcut to the callback passed
 * to SetUp. Until SetUp is called the button is not wired, and neither the once-per-second
 * availability check nor the per-frame shortcut polling runs. During a tutorial in this biome the
 * slot stays disabled until a camp producing the resource exists and has workers; outside
 * tutorials both checks pass. Pick and UnPick only toggle the highlight object, leaving selection
 * state to the caller.
 */
using System;
using Rendania.Buildings;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class HarvestSlot : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] GameObject highlight;
        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;

        [Header("Manual")]
        [SerializeField] Model.NaturalResourceModel model;
        [SerializeField] bool isCancel;

        /// <summary>
        /// Set in SetUp; before that, neither the button nor the shortcut calls OnClick.
        /// </summary>
        Action<HarvestSlot> onClick;

        public Model.NaturalResourceModel Model => model;
        public bool IsCancel => isCancel;

        private void Start()
        {
            tooltipTrigger.SetUp(GetTooltipText);
        }

        public void SetUp(Action<HarvestSlot> onClick)
        {
            this.onClick = onClick;
            SetUpButton();
            SetUpSlowUpdate();
            SetUpUpdate(UpdateInput);
        }

        void SetUpButton()
        {
            button.OnClickAsObservable()
                .Subscribe(_ => OnClick())
                .AddTo(this);
        }

        void SetUpSlowUpdate()
        {
            // Runs once immediately, so the interactable state is correct before the first
            // interval tick.
            SlowUpdate();
            RXService.Interval(1f, true)
                .Subscribe(_ => SlowUpdate())
                .AddTo(this);
        }

        void OnClick()
        {
            onClick(this);
        }

        public void Pick()
        {
            highlight.SetActive(true);
        }

        public void UnPick()
        {
            highlight.SetActive(false);
        }

        public bool IsAnyCampBuilt()
        {
            // Outside tutorials no camp is required, so both availability checks return true at
            // once.
            if (!TutorialService.IsAnyTutorial(Biome)) return true;

            foreach (var building in BuildingsService.Camps.Values)
                if (IsProducingCurrentResource(building))
                    return true;

            return false;
        }

        public bool IsAnyForagerWorking()
        {
            if (!TutorialService.IsAnyTutorial(Biome)) return true;

            foreach (var building in BuildingsService.Camps.Values)
                if (IsProducingCurrentResource(building) && building.CountWorkers() > 0)
                    return true;

            return false;
        }

        bool IsProducingCurrentResource(Camp camp)
        {
            // A camp counts when any of its recipes yields the good named by this slot's resource.
            return Array.Exists(camp.model.recipes, c => c.refGood.Name == Model.RefGoodName);
        }

        void SlowUpdate()
        {
            button.interactable = IsAnyCampBuilt() && IsAnyForagerWorking();
        }

        string GetTooltipText()
        {
            // Order matters: a missing camp is reported before missing workers, and only a usable
            // slot shows its shortcut hints.
            if (!IsAnyCampBuilt())
                return GetText("GameUI_HUD_Harvest_NoCamps");

            if (!IsAnyForagerWorking())
                return GetText("GameUI_HUD_Harvest_NoForagers");

            if (IsCancel)
                return GetText(
                    "GameUI_HUD_Harvest_Cancel",
                    InputService.GetControlDisplayString(InputConfig.InputModifierMore),
                    InputService.GetControlDisplayString(InputConfig.InputModifierAlternative),
                    InputService.GetOptionalControlDisplayString(InputConfig.ClearingTreesMarking));
            else
                return GetText(
                    "GameUI_HUD_Harvest_Default",
                    InputService.GetControlDisplayString(InputConfig.InputModifierMore),
                    InputService.GetControlDisplayString(InputConfig.InputModifierControl),
                    InputService.GetControlDisplayString(InputConfig.InputModifierAlternative),
                    InputService.GetOptionalControlDisplayString(InputConfig.MarkingTrees));
        }

        void UpdateInput()
        {
            // The shortcut is ignored while the button is disabled, so it obeys the same camp and
            // forager checks as clicks.
            if (button.interactable && InputService.WasTriggered(GetShortcutAction()))
                OnClick();
        }

        InputAction GetShortcutAction()
        {
            return IsCancel ? InputConfig.ClearingTreesMarking : InputConfig.MarkingTrees;
        }

        public void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
            EnsureComponent(highlight, out highlight, "Highlight");

            // Leaves the highlight off, so no slot starts out picked.
            UnPick();
        }
    }
}
