/*
 * Shows an extractor's water production: the water type, the amount per cycle, the cycle time, a
 * tank fill bar and one production slot per workplace. Show stores the extractor in current before
 * the setup steps, because every water getter, tooltip and update reads it. OnUpdate first
 * advances the extractor's production, then redraws the slots and the tank bar from the resulting
 * state. The static Instance is set in Awake.
 */
#nullable enable
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class ExtractorPanel : ProductionBuildingPanel
    {
        public static ExtractorPanel Instance = null!;

        [SerializeField] TMP_Text waterCounter = null!;
        [SerializeField] TMP_Text timeCounter = null!;
        [SerializeField] Image waterIcon = null!;
        [SerializeField] WaterTankBar tankBar = null!;
        [SerializeField] SimpleTooltipRemoteTrigger waterTrigger = null!;
        [SerializeField] List<ExtractorProductionSlot> productionSlots = null!;

        Extractor current = null!;

        void Awake() => Instance = this;

        protected override void Start()
        {
            base.Start();

            // The tooltip gets delegates rather than strings, so its header and description are
            // read from whichever extractor is current when it opens.
            StartTriggers();
        }

        void StartTriggers()
        {
            waterTrigger.SetUp(GetWaterTooltipHeader, GetWaterTooltipDesc);
        }

        public void Show(Extractor extractor)
        {
            current = extractor;
            SetUpProductionBuilding(extractor);
            SetUpWater();
            OnUpdate();
        }

        void SetUpWater()
        {
            waterIcon.sprite = GetWater().roundIcon;
            waterCounter.text = current.model.producedAmount.ToString();
            // The cycle time goes through the effects service, so it can differ from the model's
            // base production time.
            timeCounter.text = RichTextService.GetMinSecTimer(GetProductionTime());
        }

        float GetProductionTime()
            => EffectsService.GetBuildingProductionTime(current, null, current.model.productionTime);

        protected override void OnUpdate()
        {
            UpdateProduction();
            UpdateProductionSlots();
            UpdateTankBar();
        }

        void UpdateProduction()
        {
            // Runs before the slots are updated, so they show the production state after this
            // step.
            current.UpdateProduction();
        }

        void UpdateProductionSlots()
        {
            var index = 0;
            // Each entry of Workers is one workplace. Its position is the slot index and also the
            // index into the extractor's production state.
            foreach (var workerId in current.Workers)
            {
                var slot = GetOrCreate(productionSlots, index);
                slot.UpdateSlot(current, index++, GetWorker(workerId));
            }

            this.HideRest(productionSlots, index);
        }

        void UpdateTankBar()
        {
            tankBar.SetUp(GetWater());
        }

        WaterModel GetWater() => current.GetWaterType();

        /// <summary>
        /// Ids of 0 or below give null, which the slot treats as an empty workplace unless that
        /// workplace is automated.
        /// </summary>
        Geologist? GetWorker(int id) => id <= 0 ? null : VillagersService.GetVillager(id).GetRole<Geologist>();

        protected override void ShowProductionFinished(int index, int multiplier)
        {
            GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);
        }

        string GetWaterTooltipHeader() => current.GetWaterType().GetNameWithIcon();
        string GetWaterTooltipDesc() => current.GetWaterType().description.Text;

        /// <summary>
        /// Null when the water type has no extractor loop.
        /// </summary>
        protected override Model.Sound.SoundModel? GetBackgroundSound()
            => current.GetWaterType().extractorPaneLoop?.GetNext();

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(out waterIcon, "Content/WaterPanel/Water/Mask/Icon");
            this.EnsureComponent(out waterTrigger, "Content/WaterPanel/Water");
            this.EnsureComponent(out waterCounter, "Content/WaterPanel/Water/Amount/Counter");
            this.EnsureComponent(out tankBar, "Content/WaterPanel/TankBar");
            this.EnsureComponent(out timeCounter, "Content/WaterPanel/Time");
            this.EnsureArray(out productionSlots);
        }
    }
}
