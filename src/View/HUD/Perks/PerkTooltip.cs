/*
 * Tooltip for a perk. Show fills the name, description, label, icon and stored amount from the
 * effect model, lets two state panels list active hooked-effect states, and sizes the description
 * box to fit them. The removal panel is set up before the apply panel, because the apply panel's
 * vertical position depends on how many rows the removal panel shows. Both panels come before the
 * sizer, which reads those row counts. The state, stored amount and sizer steps run again every
 * update, so the lists follow live game state while the tooltip is open.
 */
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Perks
{
    public class PerkTooltip : Tooltip
    {
        [SerializeField] private TMPro.TMP_Text nameText = default;
        [SerializeField] private TMPro.TMP_Text descText = default;
        [SerializeField] private TMPro.TMP_Text labelText = default;
        [SerializeField] private Image icon = default;
        [SerializeField] private GameObject storageParent = default;
        [SerializeField] private TMPro.TMP_Text storageCoutner = default;
        [SerializeField] private TextSizer descSizer = default;
        [SerializeField] private PerkTooltipStatePanel applyStatePanel = default;
        [SerializeField] private PerkTooltipStatePanel removeStatePanel = default;

        [Header("Settings")]
        [SerializeField] private float basePadding;
        [SerializeField] private float extraPanelPadding;
        /// <summary>
        /// Extra padding for each row shown in a state panel.
        /// </summary>
        [SerializeField] private float paddingPerSlot;
        /// <summary>
        /// Base Y offset for the state lists. The apply panel sits this far up, plus the removal
        /// panel's padding.
        /// </summary>
        [SerializeField] private float listsBottomOffset;

        private PerkState state;
        private EffectModel model;

        private void Start()
        {
            SetUpUpdate(OnUpdate, true);
        }

        public void Show(RectTransform target, TooltipSettings settings, EffectModel model, PerkState state)
        {
            this.model = model;
            this.state = state;
            SetUpState();
            SetUpSizer();
            SetUpTexts();
            SetUpIcon();
            SetUpStoredAmount();
            AnimateShow(target, settings);
        }

        private void SetUpSizer()
        {
            descSizer.padding = new Vector2(descSizer.padding.x, GetPadding());
        }

        /// <summary>
        /// Padding under the description that leaves room for the panels. For example, base 20,
        /// panel extra 10, two removal rows at 15 each and no apply rows give 20 + 40 + 0 = 60.
        /// </summary>
        private float GetPadding()
        {
            return basePadding
                + GetPaddingFor(applyStatePanel)
                + GetPaddingFor(removeStatePanel);
        }

        private float GetPaddingFor(PerkTooltipStatePanel panel)
        {
            if (panel.GetActiveSlots() == 0)
                return 0;
            
            return extraPanelPadding + panel.GetActiveSlots() * paddingPerSlot;
        }

        private void SetUpTexts()
        {
            // Stacks above one are appended, so three stacks show the name followed by (x3).
            nameText.text = state.stacks <= 1 ? model.DisplayName : $"{model.DisplayName} (x{state.stacks})";
            descText.text = model.Description;
            labelText.text = $"{model.label}";
        }

        private void SetUpIcon()
        {
            icon.sprite = model.GetIcon();
        }

        private void SetUpStoredAmount()
        {
            // Hidden when the model has no stored amount or when no GameController is present.
            if (!model.HasStoredAmount || GameController == null)
            {
                storageParent.SetActive(false);
                return;
            }

            storageCoutner.text = model.GetStoredAmount.ToString();
            storageParent.SetActive(true);
        }

        private void SetUpState()
        {
            SetUpRemovalPanel();
            SetUpApplyPanel();
        }

        private void SetUpRemovalPanel()
        {
            removeStatePanel.SetUp(state, model);
        }

        private void SetUpApplyPanel()
        {
            applyStatePanel.GetRectTransform().SetAnchoredY(
                removeStatePanel.GetActiveSlots() == 0
                ? listsBottomOffset
                : GetPaddingFor(removeStatePanel) + listsBottomOffset);
            applyStatePanel.SetUp(state, model);
        }

        /// <summary>
        /// Same order as Show: the state panels come before the sizer, so the padding uses fresh
        /// row counts.
        /// </summary>
        private void OnUpdate()
        {
            SetUpStoredAmount();
            SetUpState();
            SetUpSizer();
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Name");
            this.EnsureComponent(descText, out descText, "Desc");
            this.EnsureComponent(labelText, out labelText, "Label");
            this.EnsureComponent(icon, out icon, "IconParent/Icon");
            this.EnsureComponent(storageParent, out storageParent, "StorageCounter");
            this.EnsureComponent(storageCoutner, out storageCoutner, "StorageCounter/Counter");
            this.EnsureComponent(applyStatePanel, out applyStatePanel, "ApplyStates");
            this.EnsureComponent(removeStatePanel, out removeStatePanel, "RemovalStates");
        }
    }
}
