/*
 * Runs a placed house: it binds its model and saved state, registers with the buildings and
 * housing services, and tracks which villagers live in it. Capacity comes from the effects service
 * minus locked places. Join and Leave keep four things in step: the resident list, the villager's
 * house id, housing perks and the villager's housing needs. Needs listed on the model are served
 * without consuming anything, and serving only records statistics. A slow update refreshes the
 * inhabited animation and the hearth warning, and removal evicts every resident before
 * unregistering.
 */
using System.Linq;
using Components;
using Rendania.Characters.Villagers;
using Rendania.Services;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.Model;

namespace Rendania.Buildings
{
    public class House : UpgradableBuilding, INeedProvider
    {
        public HouseState state;
        public HouseView view;
        public HouseModel model;
        public BuildingBlight blight;

        public Building Building => this;
        public bool RequireEntrance => true;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;

        protected override bool ShouldShowEntrance => true;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;

        public override bool HasUpgrades => MetaPerksService.AreHouseUpgradesUnlocked(model);

        #region Life

        /// <summary>
        /// Must run before any housing call, since every capacity and resident query reads model
        /// and state.
        /// </summary>
        public void SetUp(HouseModel model, HouseState state)
        {
            this.model = model;
            this.state = state;
            blight.SetUp(this, state.blight);
        }

        /// <summary>
        /// Used when loading. SetUp runs first so that RestoreBuilding and the view refresh see the
        /// saved state.
        /// </summary>
        public void Restore(HouseModel model, HouseState state)
        {
            SetUp(model, state);
            RestoreBuilding();
            RestoreView();
        }

        void RestoreView()
        {
            UpdateView();
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            GameMB.HousingService.Register(this);
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
            GameMB.HousingService.Unregister(this);
        }

        #endregion

        #region Housing

        public bool IsFull()
        {
            return GetPlacesLeft() <= 0;
        }

        /// <summary>
        /// Goes negative when locked places or a lowered capacity leave more residents than places;
        /// IsFull treats any value at or below zero as full.
        /// </summary>
        public int GetPlacesLeft()
        {
            return GetHousingPlaces() - state.residents.Count;
        }

        public int GetHousingPlaces()
        {
            // Clamped at zero: with capacity 4 and 1 locked place this gives 3, and with 5 locked
            // it gives 0 rather than -1.
            return Mathf.Max(0, GameMB.EffectsService.GetHouseCapacity(this) - state.lockedPlaces);

        }

        /// <summary>
        /// Capacity before locked places are subtracted.
        /// </summary>
        public int GetMaxHousingPlaces()
        {
            return GameMB.EffectsService.GetHouseCapacity(this);
        }

        public void Join(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(IsFull());
                Assert.IsFalse(state.residents.Contains(villager.Id));
            }

            if (DebugModes.DeepLogs)
            {
                Log.Info($"[Housing] {villager} will move into {this}. {GetPlacesLeft()} places left.");
            }

            // The resident is recorded before perks are applied and needs are refreshed, so both
            // see the villager as housed here.
            state.residents.Add(villager.Id);
            ApplyHousingPerks(villager);
            villager.state.house = Id;
            villager.needsBrain.RefreshHousingNeeds();
        }

        public void Leave(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.residents.Contains(villager.Id));
            }
            if (DebugModes.DeepLogs)
            {
                Log.Info($"[Housing] {villager} will leave {this}. {GetPlacesLeft()} places left.");
            }

            state.residents.Remove(villager.Id);
            RemoveHousingPerks(villager);
            // Zero marks the villager as having no house.
            villager.state.house = 0;
            villager.needsBrain.RefreshHousingNeeds();
        }

        void ApplyHousingPerks(Villager villager)
        {
            foreach (string perkName in state.housingPerks)
            {
                Settings.GetVillagerPerk(perkName).Apply(villager);
            }
        }

        void RemoveHousingPerks(Villager villager)
        {
            foreach (string perkName in state.housingPerks)
            {
                Settings.GetVillagerPerk(perkName).Remove(villager);
            }
        }

        /// <summary>
        /// Resolves the id through the villagers service, for callers that only hold stored
        /// resident ids.
        /// </summary>
        public void Leave(int villagerId)
        {
            Leave(GameMB.VillagersService.GetVillager(villagerId));
        }

        #endregion

        #region Visuals

        protected override void OnSlowUpdate()
        {
            UpdateView();
        }

        void UpdateView()
        {
            view.ShowInhabited(state.residents.Count);
            // An unfinished house never shows the missing-hearth warning; a finished one shows it
            // until it is in a hearth's range.
            view.ShowHearthStatus(!state.finished || state.inHearthRange);
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            // Walks backwards because each Leave removes that resident from this same list.
            for (int i = state.residents.Count - 1; i >= 0; i--)
            {
                Leave(state.residents[i]);
            }

            // Removal is announced only for finished houses, matching the HouseFinished event sent
            // from OnFinished.
            if (state.finished)
            {
                GameMB.GameBlackboardService.HouseRemoved.OnNext(this);
            }

            if (state.placed)
            {
                GameMB.StateService.Unregister(state);
            }
        }

        protected override void OnPicked()
        {
            UI.HousePanel.Preview.Show(this);
            view.ShowPicked();
        }

        protected override void OnUnpick()
        {
            view.ShowUnpicked();
        }


        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlacingCanceled()
        {
            view.ShowPlacingCanceled();
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        protected override void OnMoved()
        {
            view.ShowMoved();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        #endregion

        #region Needs providing

        public bool CanHouse(RaceModel race)
        {
            return model.housingRaces.Contains(race);
        }

        public bool CanServe(NeedModel need)
        {
            return HasRecipeFor(need);
        }

        public bool HasRecipeFor(NeedModel need)
        {
            return model.servedNeeds.Contains(need);
        }


        /// <summary>
        /// The villager is not used; a house serves a need by recording it, with no goods taken.
        /// </summary>
        public void Serve(Villager villager, NeedModel need)
        {
            OnNeedServed(need);
        }

        void OnNeedServed(NeedModel need)
        {
            GameMB.StatsService.NeedSatisfied(need.Name);
            GameMB.ProductionService.NeedServed(need.Name);
        }

        #endregion

        #region Hearth

        protected override void OnFinished()
        {
            GameMB.GameBlackboardService.HouseFinished.OnNext(this);
        }

        #endregion

        #region Corruption

        public override bool HasBlight()
        {
            // Blight applies only when the model defines cysts and the blight condition is active.
            return model.cystsAmount > 0 && GameMB.ConditionsService.IsBlightActive();
        }

        public override BuildingBlight GetBuildingBlight()
        {
            return blight;
        }

        #endregion

        #region Upgrading

        protected override void OnUpgraded()
        {
            GameMB.HousingService.HouseUpgraded(this);
        }

        #endregion

        #region Public

        public void LockPlace()
        {
            state.lockedPlaces++;
            // Evicts at most one resident per call: with 2 places and 2 residents, locking one
            // place leaves 1 place and the last resident moves out.
            if (state.residents.Count > 0 && state.residents.Count > GetHousingPlaces())
            {
                Leave(state.residents.Last());
            }
        }

        public void UnlockPlace()
        {
            // Residents evicted by LockPlace are not moved back in when a place is unlocked.
            state.lockedPlaces--;
        }

        #endregion

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(view, out view);
            this.EnsureComponent(blight, out blight);
        }
        
        #endregion
    }
}
