/*
 * Button and keyboard shortcut that start moving a building. The button is non-interactable while
 * building-moving mode is on, and is shown only for buildings the construction service says can be
 * moved. A click or the shortcut first checks whether the move is affordable and plays a failure
 * sound if not; otherwise it runs the optional start callback, plays a click sound and hands the
 * building to a new BuildingMover. The tooltip is built on request from the shortcut display
 * string plus a cost suffix.
 */
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using Rendania.View.HUD;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class BuildingMoveButton : GameMB
    {
        [SerializeField] private Button button;
        [SerializeField] private SimpleTooltipRemoteTrigger trigger;

        private Building building;
        private Action startCallback;

        private void Start()
        {
            StartButtons();
            StartTriggers();
            PrepareForMode();
        }

        private void StartTriggers()
        {
            trigger.SetUp(GetMoveButtonDesc);
        }

        private void StartButtons()
        {
            button.AddCallback(MoveBuilding);
        }

        private void PrepareForMode()
        {
            // The subscription is tied to this object's lifetime through AddTo and keeps the
            // button in step with moving mode.
            GameMB.ModeService.BuildingMovingMode.WhenActive(this)
                .Subscribe(AdjustToMovingMode)
                .AddTo(this);
        }

        private void AdjustToMovingMode(bool isOn)
        {
            button.interactable = !isOn;
        }

        public void SetUp(Building building, Action startCallback = null)
        {
            this.building = building;
            this.startCallback = startCallback;
            // Applies the current mode value directly, since SetUp can run at any point between
            // mode changes.
            AdjustToMovingMode(GameMB.ModeService.BuildingMovingMode.Value);
            SetActive(GameMB.ConstructionService.CanBeMoved(building));
        }

        private void Update()
        {
            if (WasMoveShortcutClicked())
            {
                MoveBuilding();
            }
        }

        private bool WasMoveShortcutClicked()
        {
            // The shortcut is ignored while the button is non-interactable, which
            // AdjustToMovingMode arranges while moving mode is on, so the key cannot start a move
            // during another one.
            if (button.interactable)
                return MB.InputService.WasTriggered(MB.InputConfig.MoveBuilding);
            return false;
        }

        private void MoveBuilding()
        {
            if (!GameMB.ConstructionService.CanAffordMove(building))
            {
                PlayFailedClickSound();
                return;
            }

            // The start callback runs before the mover starts and only when the move is
            // affordable.
            startCallback?.Invoke();
            PlayRegularClickSound();

            new BuildingMover().MoveBuilding(building);
        }

        private string GetMoveButtonDesc()
        {
            return MB.InputService.GetOptionalControlDisplayString(MB.InputConfig.MoveBuilding) + GetMovingButtonDescSufix();
        }

        /// <summary>
        /// Picks one of three suffixes: the free-to-move text when there is no cost, the
        /// cannot-afford text with the cost icons when the cost is not covered, and otherwise the
        /// normal text with the cost icons.
        /// </summary>
        private string GetMovingButtonDescSufix()
        {
            if (!HasMovingCost())
            {
                return GetText("GameUI_BuildingPreview_FreeToMoveDesc");
            }
            else if (CantAffordToMove())
            {
                return GetText(Texts.UI.BuildingPanelTexts.MoveButton_TooltipCantAffordDesc, building.BuildingModel.movingCost.ToIconString());
            }
            else
            {
                return GetText(Texts.UI.BuildingPanelTexts.MoveButton_TooltipDesc, building.BuildingModel.movingCost.ToIconString());
            }
        }

        private bool CantAffordToMove()
        {
            return HasMovingCost() && !ConstructionService.CanAffordMove(building);
        }

        private bool HasMovingCost()
        {
            return ConstructionService.HasMovingCost(building);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(trigger, out trigger);
        }
    }
}
