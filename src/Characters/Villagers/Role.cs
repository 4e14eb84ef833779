/*
 * Shared base for villager roles. It binds an ActorRole to its Villager, clamps carrying capacity,
 * and shows the carried good as a pooled object held in hand. Subclasses supply IsIdle and
 * GetState.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model;
using static Rendania.Services.Serviceable;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.MapObjects;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
    public abstract class Role : ActorRole
    {
        protected Villager villager;
        private GameObject carriedItem;
        protected VillagerView View => villager.view;

        protected Role() {
        }
        
        public Role(Villager villager) : base(villager)
        {
            this.villager = villager;
        }

        public bool IsReadyForTask() =>
            IsIdle();
        
        protected override int GetMaxCapacity()
        {
            // The effect value is clamped to at least 1, e.g. 0 or -2 both give 1, so a carrier
            // always takes one unit.
            return Mathf.Max(1, EffectsService.GetVillagerCapacity(villager));
        }

        public abstract string GetState();

        public override string ToString() => $"[{Id}] {GetType().Name} {villager.Race}";

        protected override void DisposeCarriedItem()
        {
            // With nothing shown, the call returns early, so calling it twice is harmless.
            if (carriedItem == null) {
                return;
            }

            ItemsPoolService.ReleaseGood(CarriedGood.name, carriedItem);
            carriedItem = null;
        }

        protected override void ShowCarring(Good good)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(good.IsNone(), $"{this} is trying to show {good} but its none!");
                Assert.IsNull(carriedItem, $"{this} is trying to show carring {good} but he is already showing {carriedItem} in hand!");
            }
            
            // The pooled object is parented under cargoContainer so it moves with the villager.
            carriedItem = ItemsPoolService.GetGood(good.name, villager.cargoContainer.transform);
        }

        /// <summary>
        /// Returns the villager to VillagersService, which ends this profession.
        /// </summary>
        protected void Release()
        {
            VillagersService.ReleaseFromProfession(villager);
        }

        public virtual bool CanRest() => true;
    }
}
