/*
 * One toggle row in the seal-contract list, bound to a single world seal. SetUp stores the seal
 * and a refresh callback, reads whether the seal's name is in the shared contractedSeals list, and
 * then fills the icon, label and toggle. A click adds or removes the name in that list and invokes
 * the callback so the owner can redraw every row. Interactability keeps the picked count within
 * bounds: at one or fewer only unpicked rows can be toggled, and at the configured maximum only
 * picked rows can. The tooltip explains whichever bound blocks the row.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class SealContractSlot : WorldMB
    {
        [SerializeField] private ToggleButton toggle;
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text label;
        [SerializeField] private SimpleTooltipRemoteTrigger trigger;

        private WorldSealModel model;
        private Action callback;
        private bool isPicked;

        /// <summary>
        /// Live reference to meta gameplay state, so Add and Remove below change the saved
        /// selection directly.
        /// </summary>
        private List<string> Contracted => MB.MetaStateService.Gameplay.contractedSeals;

        /// <summary>
        /// The tooltip text is supplied as a delegate, so it is built from the state at the time it
        /// is requested, not at Start.
        /// </summary>
        private void Start() => trigger.SetUp(GetTooltipDesc);

        public void SetUp(WorldSealModel model, Action callback)
        {
            this.model = model;
            this.callback = callback;

            SetUpPicked();
            SetUpIcon();
            SetUpLabel();
            SetUpToggle();
            Activate();
        }

        /// <summary>
        /// Cached at SetUp time and used for interactability; it is refreshed only when SetUp runs
        /// again, for example through the callback after a click.
        /// </summary>
        private void SetUpPicked() => isPicked = IsModelPicked();

        private bool IsModelPicked() => Contracted.Contains(model.Name);

        private void SetUpIcon() => icon.sprite = model.icon;

        private void SetUpLabel() => label.SetText(model.displayName);

        private void SetUpToggle()
        {
            toggle.SetUp(isPicked, OnToggleClicked);
            toggle.SwitchButton(IsInteractable());
        }

        /// <summary>
        /// The isOn argument is ignored, and the action follows current list membership. The
        /// changed flag is set first; the panel reads it to stop resetting contracts to their
        /// initial values.
        /// </summary>
        private void OnToggleClicked(bool isOn)
        {
            MB.MetaStateService.Gameplay.everChangedContractedSeals = true;
            if (IsModelPicked())
            {
                Contracted.Remove(model.Name);
                callback.Invoke();
            }
            else
            {
                Contracted.Add(model.Name);
                callback.Invoke();
            }
        }

        /// <summary>
        /// Precedence: if the row is interactable, the normal description is shown. Otherwise, not
        /// being below the minimum means the maximum was hit, so that message includes the
        /// configured limit. Otherwise the too-few message is shown.
        /// </summary>
        private string GetTooltipDesc()
        {
            if (IsInteractable())
                return GetDefaultTooltipDesc();
            if (!TooFewPicked())
                return GetText("WorldUI_SealContracts_SlotTooltip_TooMany", MB.Settings.worldConfig.maxContractedSeals);
            return GetText("WorldUI_SealContracts_SlotTooltip_TooFew");
        }

        private string GetDefaultTooltipDesc() => GetText("WorldUI_SealContracts_SlotTooltip_Default",
            model.displayName, model.range, GetMinFragmentsText(), model.difficulty.GetRawDisplayName());
        
        /// <summary>
        /// Produces the fragment count, the localized fragments word and an inline TextMeshPro
        /// sprite tag.
        /// </summary>
        public string GetMinFragmentsText() => $"{model.minFragmentsToStart} {GetText(Texts.SealFragments)}  <sprite name=seal_fragments>";

        /// <summary>
        /// With a maximum of 3 and a count of 1, the picked row is locked so the last contract
        /// cannot be removed, and unpicked rows are open. At a count of 3, only picked rows are
        /// open. At a count of 2, every row is open. The too-few check runs first, so it wins if
        /// the maximum is 1 or less.
        /// </summary>
        private bool IsInteractable()
        {
            if (TooFewPicked())
                return !isPicked;
            if (TooManyPicked())
                return isPicked;
            return true;
        }

        /// <summary>
        /// Counts of 0 and 1 both count as too few.
        /// </summary>
        private bool TooFewPicked() => Contracted.Count <= 1;

        private bool TooManyPicked() => Contracted.Count >= MB.Settings.worldConfig.maxContractedSeals;

        private void EditorSetUp()
        {
            // Binds the toggle, icon and label by child name.
            this.EnsureComponent(toggle, out toggle, "Toggle");
            this.EnsureComponent(icon, out icon, "Icons");
            this.EnsureComponent(label, out label, "Label");
        }
    }
}
