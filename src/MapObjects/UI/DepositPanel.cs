/*
 * Preview panel for a resource deposit. Show fills the name and description, charges, priority
 * control, camp buildings for the deposit, and the main and extra products. While the panel is
 * open, Update refreshes the charges each frame and closes the panel on cancel input or when no
 * deposit is set. Clicking an unlocked camp requests its construction and closes the panel, and
 * Hide releases focus on the deposit's field.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Buildings.UI;
using Rendania.Model;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rendania.Buildings;

namespace Rendania.MapObjects.UI
{
    public class DepositPanel : PreviewPanel
    {
        public static DepositPanel Instance;
    #region UI
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text descText;
        [SerializeField] TMP_Text chargesText;
        [SerializeField] Slider chargesBar;
        [SerializeField] GoodSlot mainProduct;
        [SerializeField] List<GoodSlotChance> extraProducts;
        [SerializeField] DepositPriorityPanel prioPanel;
    #endregion
        [SerializeField] List<BuildingSlot> hutsSlots;

        ResourceDeposit current;

        protected override void Start()
        {
            base.Start();
            Instance = this;
        }

        /// <summary>
        /// Showing the current deposit again does nothing, so the panel is not rebuilt on a
        /// repeated pick.
        /// </summary>
        public void Show(ResourceDeposit deposit)
        {
            if (deposit == current)
                return;

            SetUp();
            SetCurrent(deposit);
            SetUpMainPanel();
            SetUpCharges();
            SetUpHuts();
            SetUpPrio();
            SetUpMainProduct();
            SetUpExtraProducts();
        }

        void SetCurrent(ResourceDeposit deposit)
        {
            current = deposit;
        }

        void SetUpMainPanel()
        {
            nameText.SetText(current.Model.displayName);
            descText.SetText(current.Model.Description);
        }

        void SetUpCharges()
        {
            // The cast keeps the ratio fractional, so 3 charges left of 10 puts the bar at 0.3.
            chargesBar.value = (float)current.State.chargesLeft / current.State.maxCharges;
            chargesText.text = GetText("GameUI_ResourceTooltip_Charges", current.State.chargesLeft, current.State.maxCharges);
        }

        void SetUpMainProduct()
        {
            mainProduct.SetUp(current.Model.production.ToGood());
        }

        /// <summary>
        /// Slots are reused or created by position, and the count filled is passed to HideRest so
        /// leftover slots from a previous deposit are handled.
        /// </summary>
        void SetUpExtraProducts()
        {
            var i = 0;
            foreach (var product in current.Model.extraProduction)
            {
                this.GetOrCreate(extraProducts, i++).SetUp(product);
            }

            this.HideRest(extraProducts, i);
        }

        void SetUpPrio()
        {
            prioPanel.SetUp(current);
        }

        /// <summary>
        /// A deposit missing from HutsMatrix has no camps, so HideRest starts at index 0.
        /// </summary>
        void SetUpHuts()
        {
            if (!GameMB.DepositsService.HutsMatrix.ContainsKey(current.Model))
            {
                this.HideRest(hutsSlots, 0);
                return;
            }

            var i = 0;
            foreach (var hut in GameMB.DepositsService.HutsMatrix[current.Model])
            {
                SetUpCamp(this.GetOrCreate(hutsSlots, i++), hut);
            }

            this.HideRest(hutsSlots, i);
        }

        /// <summary>
        /// Locked camps stay listed but dimmed, and OnHutSlotClicked rejects their clicks.
        /// </summary>
        void SetUpCamp(BuildingSlot slot, BuildingModel model)
        {
            slot.SetUp(model, OnHutSlotClicked);
            slot.SetDimmed(!GameMB.GameContentService.IsUnlocked(model));
        }

        void OnHutSlotClicked(BuildingModel model)
        {
            if (!GameMB.GameContentService.IsUnlocked(model))
            {
                PlayFailedClickSound();
                return;
            }

            GameMB.GameBlackboardService.BuildingConstructionRequested.OnNext(model);
            Hide();

            PlayRegularClickSound();
        }

        /// <summary>
        /// The charges are refreshed every frame so the bar follows chargesLeft while the panel is
        /// open.
        /// </summary>
        void Update()
        {
            if (!IsActive())
                return;

            if (MB.InputService.WasCanceled() || current == null)
            {
                Hide();
                return;
            }

            SetUpCharges();
        }

        /// <summary>
        /// Clearing current lets a later Show of the same deposit rebuild the panel.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            if (current != null)
                GameMB.GameBlackboardService.OnFocusReleased.OnNext(current.Field);
            current = null;
        }

    #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(nameText, out nameText, "Content/MainPanel/Name");
            this.EnsureComponent(descText, out descText, "Content/MainPanel/Desc");
            this.EnsureComponent(prioPanel, out prioPanel, "Content/PrioPanel");
            this.EnsureComponent(chargesText, out chargesText, "Content/Production/Charges/Counter");
            this.EnsureComponent(chargesBar, out chargesBar, "Content/Production/Charges/ProgressBar");
            this.EnsureComponent(mainProduct, out mainProduct, "Content/Production/Slots/GoodSlot");

            this.EnsureArray(hutsSlots, out hutsSlots);
            this.EnsureArray(extraProducts, out extraProducts);
        }
    #endregion
    }
}
