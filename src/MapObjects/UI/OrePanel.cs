/*
 * Preview panel describing one ore spot: its name and description, remaining charges, main and
 * extra products, and a slot for building a mine. Show fills everything for a new ore. Update
 * keeps the charges bar current each frame and closes the panel on cancel, and Hide releases the
 * map focus on the ore's field. The charge numbers depend on whether mine upgrades are unlocked in
 * MetaPerksService.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.MapObjects.Controller;
using UnityEngine;
using UnityEngine.InputSystem;
using Cysharp.Threading.Tasks;


using UniRx;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;
using Sirenix.Serialization;
using Rendania;
using Rendania.Buildings.Orders;
using Rendania.Buildings.UI;
using Rendania.Services;
using Rendania.Model;
using static Rendania.MB;
using Rendania.Controller;
using Rendania.Buildings.Terrain;
using Rendania.Model.State;
using Rendania.MapObjects;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.WorldMap.UI;
using Rendania.View.UI;
using Newtonsoft.Json;
using TMPro;
using System.Linq;
using Rendania.Buildings.UI;
using UnityEngine.UI;

namespace Rendania.MapObjects.UI
{
    public class OrePanel : PreviewPanel
    {
        /// <summary>
        /// Static handle set in Start, so it is null until this panel's Start has run. A second
        /// OrePanel would overwrite it.
        /// </summary>
        public static OrePanel Instance;

        [SerializeField]
        private TMP_Text nameText;

        [SerializeField]
        private TMP_Text descText;

        [SerializeField]
        private TMP_Text chargesText;

        [SerializeField]
        private Slider chargesBar;

        [SerializeField]
        private GoodSlot mainProduct;

        [SerializeField]
        private BuildingSlot mineSlot;

        [SerializeField]
        private List<GoodSlotChance> extraProducts;

        private Ore ore;

        private OreModel Model => ore.Model;
        
        protected override void Start()
        {
            base.Start();
            Instance = this;
        }

        public void Show(Ore ore)
        {
            // Showing the ore already on display does nothing. Hide clears ore, so the same ore
            // can be shown again after closing.
            if (this.ore == ore)
            {
                return;
            }
            SetUp();
            SetCurrent(ore);
            SetUpMainPanel();
            SetUpCharges();
            SetUpHuts();
            SetUpMainProduct();
            SetUpExtraProducts();
        }

        private void SetCurrent(Ore ore)
        {
            this.ore = ore;
        }

        private void SetUpMainPanel()
        {
            nameText.SetText( ore.Model.displayName );
            descText.SetText( ore.Model.description );
        }

        private void SetUpCharges()
        {
            int maxCharges = GetMaxCharges();
            int leftCharges = GetLeftCharges();
            chargesBar.maxValue = maxCharges;
            chargesBar.value = leftCharges;
            chargesText.text = GetText("GameUI_ResourceTooltip_BaseCharges", leftCharges, maxCharges);
        }

        /// <summary>
        /// Without mine upgrades only the first tier counts, and with them all tiers are summed.
        /// Example: mainCharges {10, 5, 5} gives 10 when locked and 20 when unlocked.
        /// </summary>
        private int GetMaxCharges()
        {
            return !MetaPerksService.AreMineUpgradesUnlocked() 
                ? Model.mainCharges[0]
                : Model.mainCharges.Sum();
        }

        /// <summary>
        /// Mirrors GetMaxCharges so the bar and counter compare like with like: the first tier
        /// only, or the sum over the ore's current state.
        /// </summary>
        private int GetLeftCharges()
        {
            return !MetaPerksService.AreMineUpgradesUnlocked()
                ? ore.GetMainAvailableChargesFor(0) 
                : ore.State.mainCharges.Sum();
        }

        private void SetUpMainProduct()
        {
            mainProduct.SetUp(Model.displayProduct.ToGood());
        }

        private void SetUpExtraProducts()
        {
            int slotIndex = 0;
            foreach (GoodRefChance displayExtraProduct in Model.displayExtraProducts)
            {
                this.GetOrCreate<GoodSlotChance>(extraProducts, slotIndex++).SetUp(displayExtraProduct);
            }
            // One GoodSlotChance is set up per display extra product, and unused slots are hidden.
            this.HideRest<GoodSlotChance>(extraProducts, slotIndex);
        }

        private void SetUpHuts()
        {
            // Only the first configured mine is offered, and First throws if Settings.mines is
            // empty. The slot is dimmed while that mine is locked.
            mineSlot.SetUp(MB.Settings.mines.First(), OnBuildingSlotClicked);
            mineSlot.SetDimmed(!GameContentService.IsUnlocked(MB.Settings.mines.First()));
        }

        private void OnBuildingSlotClicked(BuildingModel model)
        {
            // A locked mine plays the failure sound and leaves the panel open. Otherwise
            // construction is requested through the blackboard and the panel closes.
            if (!GameContentService.IsUnlocked(model))
            {
                PlayFailedClickSound();
                return;
            }
            GameBlackboardService.BuildingConstructionRequested.OnNext(model);
            Hide();
            PlayRegularClickSound();
        }

        private void Update()
        {
            if (!IsActive())
            {
                return;
            }
            if (MB.InputService.WasCanceled() || ore == null)
            {
                Hide();
                return;
            }
            // Charges are refreshed every frame, so mining progress shows while the panel is open.
            SetUpCharges();
        }

        public override void Hide()
        {
            // Focus is released for the ore's field before ore is cleared, since the field is read
            // from it.
            base.Hide();
            if (ore != null)
            {
                GameBlackboardService.OnFocusReleased.OnNext(ore.Field);
            }
            ore = null;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent<TMP_Text>(nameText, out nameText, "Content/MainPanel/Name");
            this.EnsureComponent<TMP_Text>(descText, out descText, "Content/MainPanel/Desc");
            this.EnsureComponent<TMP_Text>(chargesText, out chargesText, "Content/Production/Charges/Counter");
            this.EnsureComponent<Slider>(chargesBar, out chargesBar, "Content/Production/Charges/ProgressBar");
            this.EnsureComponent<GoodSlot>(mainProduct, out mainProduct, "Content/Production/Slots/GoodSlot");
            this.EnsureComponent<BuildingSlot>(mineSlot, out mineSlot, "Content/MinesPanel/Slot");
            this.EnsureArray<GoodSlotChance>(extraProducts, out extraProducts);
        }
    }
}
