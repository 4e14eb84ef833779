/*
 * Takes a building from interactive placement, through material delivery and timed construction,
 * to a finished and registered state, and later removes it again. StartPlacing makes the building
 * follow the pointer each frame until the world is clicked at a valid spot. ManualPlacingFinished
 * then records placement, puts the building on the grid and starts Construct. Construct waits
 * until deliveredGoods covers the construction cost and buildingProgress reaches 1, then calls
 * FinishConstruction and Finish. Loaded buildings go through RestoreBuilding, which either resumes
 * construction or finishes at once. Subclasses supply the model, view, state and registration
 * hooks, and all progress, goods, rotation and sleep data live in the shared BuildingState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Economy;
using Rendania.MapObjects;
using Rendania.MapObjects.Tooltips;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.Tools;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using FieldType = Rendania.Model.FieldType;


namespace Rendania.Buildings
{
    public abstract partial class Building : LogableMB, IMapObject, IMB, IBroadcaster
    {
        /// <summary>
        /// Interval in seconds used both for the SlowUpdate subscription and for polling delivered
        /// materials while waiting to build.
        /// </summary>
        protected const float updateDelta = 0.5f;

        /// <summary>
        /// Shared by all buildings: SetUpState stores the rotation of each placed building here,
        /// and SetInitialRotation starts the next placement with it, so consecutive placements keep
        /// the player's last rotation.
        /// </summary>
        public static int lastRotation;
        /// <summary>
        /// Set to true in Remove; AdjustToPlacingInput checks it on every frame and aborts placing
        /// with OperationCanceledException once it is true.
        /// </summary>
        public ReactiveProperty<bool> IsRemoved { get; } = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Reactive mirror of BuildingState.isSleeping, kept in step by Sleep, WakeUp and
        /// RestoreSleep.
        /// </summary>
        public ReactiveProperty<bool> IsSleeping { get; } = new ReactiveProperty<bool>(false);

        public abstract BuildingState BuildingState { get; }
        public abstract BuildingModel BuildingModel { get; }
        public abstract BuildingView BuildingView { get; }

        protected abstract void Register();
        protected abstract void Unregister();
        protected abstract void OnRemoved();
        protected abstract void OnPicked();
        protected abstract void OnPlaced();
        protected abstract void RegisterState();

        public int Id => BuildingState.id;
        public string Name => BuildingModel.Name;
        public string DisplayName => BuildingModel.displayName.Text;

        /// <summary>
        /// Rotation is a quarter-turn count that Rotate wraps with modulus 4; odd values (1 or 3)
        /// turn the footprint sideways, so width and depth swap in GetCurrentSize.
        /// </summary>
        public bool IsRotated => BuildingState.rotation % 2 == 1;
        public bool IsTraversable => BuildingModel.traversable;
        public bool BlocksSmallObjects => true;
        public Vector2Int Size => GetCurrentSize();
        public Vector2Int Field => BuildingState.field;
        public Vector3 Entrance => entrance.position;
        public Vector2 EntranceCenter => new Vector2(Entrance.x, Entrance.z);
        /// <summary>
        /// Offsets Position by half the rotation-aware footprint; for a current size of (2,3) the
        /// offset is (1, 0, 1.5).
        /// </summary>
        public Vector3 Center => Position + new Vector3((float) Size.x / 2, 0, (float) Size.y / 2);
        public int Rotation => BuildingState.rotation;
        /// <summary>
        /// True only when an upgradable model exists and defines at least one level.
        /// </summary>
        public virtual bool HasUpgrades => UpgradableModel != null && UpgradableModel.levels.Length > 0;
        protected virtual bool ShouldShowEntrance => false;

        public virtual UpgradableBuildingState UpgradableState { get; }
        public virtual UpgradableBuildingModel UpgradableModel { get; }

        [SerializeField] Transform entrance;
        [SerializeField] VillagersPositioner villagersPositioner;

        bool isPlayingConstructionSound;


        protected virtual void OnPlacingStarted() { }
        protected virtual void OnPlacingCanceled() { }
        protected virtual void OnManualPlacingFinished() { }
        protected virtual void OnMakingCompleted() { }
        protected virtual void OnFinished() { }
        protected virtual void OnConstructionFinished() { }
        protected virtual void OnSleepStart() { }
        protected virtual void OnSleepEnd() { }
        protected virtual void OnMoved() { }
        protected virtual void OnReplaced(BuildingModel replacement) { }
        public virtual void OnMovedAsCopy(Building original) { }

        public virtual bool IsMovingBlocked() { return false; }
        public virtual bool IsRemovingBlocked() { return false; }
        public virtual bool HasBlight() { return false; }

        public virtual BuildingBlight GetBuildingBlight() { return null; }


        /// <summary>
        /// Rebuilds a building from saved state: position, view and sleep come first. Unfinished
        /// buildings then resume the construction loop, and finished ones go straight onto the grid
        /// and through Finish, without any placing events.
        /// </summary>
        protected virtual void RestoreBuilding()
        {
            SetPosition(BuildingState.position);
            RestoreView();
            RestoreSleep();

            if (!BuildingState.finished)
            {
                RestoreConstruction();
                return;
            }
            
            PlaceOnGrid();
            Finish();
        }


        void RestoreView()
        {
            // Rotation is drawn from the raw model size; the view is given the rotation index to
            // turn it.
            BuildingView.ShowRotation(BuildingState.rotation, BuildingModel.size);
            BuildingView.ShowSleeping(BuildingState.isSleeping);
        }


        /// <summary>
        /// Forces instant completion. Marking the state finished and filling deliveredGoods to the
        /// full cost makes RestoreBuilding take its finished branch, so no Construct loop starts.
        /// The remaining calls then do the work that normal placing and FinishConstruction would
        /// have done.
        /// </summary>
        public void MakeBuildingCompleted()
        {
            BuildingState.finished = true;
            BuildingState.placed = true;
            AddDeliveredGoods();

            // RESTORE

            RestoreBuilding();

            // PLACE

            OnMakingCompleted();
            RegisterState();
            FirePlacedEvents();

            // FINISH

            OnConstructionFinished();
            ApplyPerks();
        }


        /// <summary>
        /// Runs the interactive placing loop. Each frame the building follows the pointer and can
        /// be rotated. The loop ends only when a world click happens while CanBePlaced is true, so
        /// a click on an invalid spot is ignored. Cancellation comes from IsRemoved or from the
        /// destroy token.
        /// </summary>
        public async UniTask StartPlacing()
        {
            SetPointerPosition();
            SetInitialRotation();
            GameInputService.ObjectFocused(this);
            OnPlacingStarted();
            FirePlacingEvents();

            try
            {
                while (!InputService.IsWorldClicked() || !CanBePlaced())
                    await AdjustToPlacingInput();
            }
            catch (OperationCanceledException)
            {
                // When the game is no longer active, the cancellation becomes GameStoppedException
                // and the placing-canceled cleanup is skipped.
                if (!IsGameActive)
                    throw new GameStoppedException();

                Log.Info("Placing canceled!");
                OnPlacingCanceled();
                FirePlacingCanceledEvents();
                GameInputService.ObjectUnfocused(this);
                // Rethrown after cleanup so the caller also sees the cancellation.
                throw;
            }
            
            GameInputService.ObjectUnfocused(this);
        }


        /// <summary>
        /// Commits a placement: PlaceBuilding records the state and starts construction,
        /// RegisterState runs afterwards, then the placement sound and the subclass hook.
        /// </summary>
        public void ManualPlacingFinished()
        {
            PlaceBuilding();
            RegisterState();
            PlayPlacedSound();
            OnManualPlacingFinished();
        }


        /// <summary>
        /// Shows the building as a construction at progress 0 and stamps the placement data. It
        /// registers the building as a construction, occupies the grid and fires the placed event.
        /// Construct then runs fire-and-forget; its lifetime is bound to the destroy token.
        /// </summary>
        void PlaceBuilding()
        {
            BuildingView.ShowAsConstruction();
            UpdateConstructionView(0);
            SetUpState();
            BuildingsService.RegisterConstruction(this);
            PlaceOnGrid();
            OnPlaced();
            FirePlacedEvents();
            Construct().Forget();
        }


        /// <summary>
        /// Same steps as PlaceBuilding, except that the saved state is kept (no SetUpState) and
        /// already delivered goods are redrawn. No placed event is fired, because the building was
        /// placed in an earlier session.
        /// </summary>
        protected void RestoreConstruction()
        {
            BuildingView.ShowAsConstruction();
            UpdateConstructionView(0);
            BuildingView.RestoreGoods(BuildingState.deliveredGoods, Field, Size);
            BuildingsService.RegisterConstruction(this);
            PlaceOnGrid();
            OnPlaced();
            Construct().Forget();
        }


        /// <summary>
        /// The subscription is tied to this object through AddTo, so it stops when the building is
        /// destroyed. Setting lastUpdate here makes the first GetSlowDeltaTime measure from the
        /// moment of finishing.
        /// </summary>
        protected void SetUpMainRoutine()
        {
            RXService.Interval(updateDelta, true)
                .Subscribe(delta => SlowUpdate())
                .AddTo(this);

            BuildingState.lastUpdate = GameTime;
        }


        void SlowUpdate()
        {
            OnSlowUpdate();
            // lastUpdate is written after OnSlowUpdate, so subclasses calling GetSlowDeltaTime
            // inside the hook get the time since the previous tick, about updateDelta.
            BuildingState.lastUpdate = GameTime;
        }


        /// <summary>
        /// Replaces the delivered goods with exactly the construction cost, so AllGoodsDelivered
        /// holds for buildings completed instantly.
        /// </summary>
        void AddDeliveredGoods()
        {
            var required = ConstructionService.GetConstructionCostFor(BuildingModel);
            BuildingState.deliveredGoods.goods = required.ToDictionary(g => g.name, g => g.amount);
        }

        /// <summary>
        /// Visits the ring of cells around a footprint, skipping the footprint itself and cells
        /// outside the map. Example: pos (10,10), building (2,2) and area (1,1) scan x and y from 9
        /// to 12, which is 16 cells; removing the 4 footprint cells leaves 12 for the action.
        /// </summary>
        protected void ExecuteInArea(Vector2Int pos, Vector2Int buildingSize, Vector2Int areaSize, Action<Vector2Int> action)
        {
            for (var i = pos.x - areaSize.x; i < pos.x + buildingSize.x + areaSize.x; i++)
            for (var j = pos.y - areaSize.y; j < pos.y + buildingSize.y + areaSize.y; j++)
            {
                if (!IsInsideGraph(i, j) || !IsOutsideArea(i, j, pos, buildingSize))
                    continue;

                action.Invoke(new Vector2Int(i, j));
            }
        }


        protected void ExecuteInBuildingArea(int areaSize, Action<Vector2Int> action)
        {
            ExecuteInArea(BuildingState.field, GetCurrentSize(), new Vector2Int(areaSize, areaSize), action);
        }


        protected void ExecuteInBuildingArea(Vector2Int areaSize, Action<Vector2Int> action)
        {
            ExecuteInArea(BuildingState.field, GetCurrentSize(), areaSize, action);
        }


        /// <summary>
        /// True when (x,y) is outside the rectangle that starts at origin and spans size, with the
        /// upper edges exclusive.
        /// </summary>
        bool IsOutsideArea(int x, int y, Vector2Int origin, Vector2Int size)
        {
            return x < origin.x || y < origin.y || x >= origin.x + size.x || y >= origin.y + size.y;
        }


        /// <summary>
        /// Uses strict bounds on both sides, so row 0 and column 0 count as outside the map, as do
        /// indices equal to width or height.
        /// </summary>
        protected bool IsInsideGraph(int x, int y)
        {
            return x > 0 && x < MapService.Fields.width && y > 0 && y < MapService.Fields.height;
        }


        protected virtual void OnSlowUpdate() { }


        public void Unpick()
        {
            HideEntrance();
            OnUnpick();
        }


        protected virtual void OnUnpick() { }


        /// <summary>
        /// One frame of placing: follow the pointer, handle the rotate input, then yield. Because
        /// the yield uses the destroy token, destroying the building during placing also ends
        /// StartPlacing.
        /// </summary>
        async UniTask AdjustToPlacingInput()
        {
            if (IsRemoved.Value)
                throw new OperationCanceledException();

            SetPointerPosition();
            AdjustToRotation();
            await Tasks.Yield(GetDestroyToken());
        }


        void AdjustToRotation()
        {
            if (InputService.WasTriggered(InputConfig.BuildingRotation))
                Rotate();
        }


        void SetInitialRotation()
        {
            BuildingState.rotation = lastRotation;
            BuildingView.ShowRotation(lastRotation, BuildingModel.size);
        }


        /// <summary>
        /// When the rounded pointer position is out of bounds, the building stays where it last
        /// was. Otherwise it moves there and the plan view shows whether the new spot is valid.
        /// </summary>
        void SetPointerPosition()
        {
            if (!ConstructionService.InBounds(this, GameInputService.PointerRoundedPosition.Value.ToGrid()))
                return;

            transform.position = GameInputService.PointerRoundedPosition.Value;
            SetPosition(transform.position);
            BuildingView.ShowAsPlan(CanBePlaced());
        }


        public bool CanBePlaced() => ConstructionService.CanPlaceOnGrid(this);


        protected void PlaceOnGrid()
        {
            ConstructionService.PlaceOnGrid(this);
        }


        /// <summary>
        /// Records when the building was placed, in both scaled and unscaled game time, and stores
        /// its rotation as the default for the next placement.
        /// </summary>
        void SetUpState()
        {
            BuildingState.placed = true;
            BuildingState.placedTime = GameTimeService.Time;
            BuildingState.unscaledPlacedTime = GameTimeService.UnscaledTime;
            lastRotation = BuildingState.rotation;
        }


        /// <summary>
        /// A null perk list means no perks apply; otherwise each perk is looked up in Settings and
        /// applied to this building.
        /// </summary>
        void ApplyPerks()
        {
            var perks = EffectsService.GetPerksFor(BuildingModel);

            if (perks == null)
                return;

            foreach (var perk in perks)
                Settings.GetBuildingPerk(perk).Apply(this);
        }


        /// <summary>
        /// The UI loop runs alongside until the state is finished. Materials and then build
        /// progress are awaited in sequence, so construction time only starts once every good has
        /// arrived.
        /// </summary>
        async UniTaskVoid Construct()
        {
            UpdateConstructionUI().Forget();
            await WaitForMaterials();
            await WaitForConstruction();
        }


        /// <summary>
        /// Returns at once for buildings with no cost. Otherwise it polls every updateDelta seconds
        /// and refreshes the missing-goods icon until the delivered goods cover the cost.
        /// </summary>
        async UniTask WaitForMaterials()
        {
            if (ConstructionService.GetConstructionCostFor(BuildingModel).Length == 0)
                return;

            while (!AllGoodsDelivered())
            {
                UpdateConstructionGoodsView();
                await Tasks.DelaySec(updateDelta, GetDestroyToken(), true);
            }

            UpdateConstructionGoodsView();

            LogInfo($"{this} is ready for construction");
        }
        
        
        void UpdateConstructionGoodsView() => BuildingView.ShowMissingGoods(AnyConstructionGoodMissing());


        bool AnyConstructionGoodMissing()
        {
            var goods = ConstructionService.GetConstructionCostFor(BuildingModel);

            foreach (var good in goods)
                if (IsGoodMissing(good))
                    return true;

            return false;
        }


        /// <summary>
        /// A good counts as missing only when part of it is still neither delivered nor reserved
        /// and the main storage holds less than that part. Example: 5 still unreserved with 3 in
        /// storage gives true; with 5 or more in storage it gives false.
        /// </summary>
        protected bool IsGoodMissing(Good good)
        {
            var reserved = BuildingState.deliveredGoods.GetUnreservedSpaceLeft(good.name);

            if (reserved <= 0)
                return false;

            if (StorageService.GetStorage().GetAmount(good.name) >= reserved)
                return false;

            return true;
        }


        /// <summary>
        /// Adds the good to the state and has the view draw the new total for that good on the
        /// footprint.
        /// </summary>
        public void Deliver(Good good)
        {
            LogInfo($"Delivered {good} to {this} construction");
            BuildingState.deliveredGoods.Add(good);
            BuildingView.ShowGoodDelivered(good.name, BuildingState.deliveredGoods.GetAmount(good.name), Field, Size);
        }


        public bool AllGoodsDelivered()
        {
            return BuildingState.deliveredGoods.Contains(ConstructionService.GetConstructionCostFor(BuildingModel));
        }


        /// <summary>
        /// Models that do not require construction skip the loop entirely, and the view is then set
        /// to full progress before finishing.
        /// </summary>
        async UniTask WaitForConstruction()
        {
            while (BuildingModel.RequiresConstruction && BuildingState.buildingProgress < 1)
            {
                await UpdateConstruction();
            }

            UpdateConstructionView(1);
            FinishConstruction();
        }


        /// <summary>
        /// One iteration per frame; progress only grows while villagers are inside.
        /// </summary>
        async UniTask UpdateConstruction()
        {
            CheckForBuildingSound();
            CalculateProgress();
            UpdateConstructionView(BuildingState.buildingProgress);
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update, GetDestroyToken());
        }


        void UpdateConstructionView(float progress)
        {
            BuildingView.UpdateConstruction(
                progress,
                BuildingModel.size,
                IsConstructionActive());
        }


        /// <summary>
        /// The construction view animates only when builders are inside and the site is not asleep.
        /// </summary>
        bool IsConstructionActive() => !BuildingState.isSleeping && BuildingState.villagersInside > 0;


        /// <summary>
        /// The flag prevents a second looped sound from starting; ShouldStopBuildingSound clears it
        /// when the loop ends.
        /// </summary>
        void CheckForBuildingSound()
        {
            if (isPlayingConstructionSound) return;

            if (BuildingState.villagersInside > 0)
            {
                PlayBuildingSound();
            }
        }


        /// <summary>
        /// Progress per frame is villagers times rate times bonus times frame time. Example: 2
        /// villagers at 0.05 per second, a rate of 1 and a 0.02 s frame add 0.002. Clamping keeps
        /// the value at exactly 1 once it overshoots, which ends WaitForConstruction.
        /// </summary>
        void CalculateProgress()
        {
            BuildingState.buildingProgress +=
                BuildingState.villagersInside *
                BuildingModel.constructionPerSec *
                EffectsService.GetConstructionRate() *
                Time.deltaTime;

            BuildingState.buildingProgress = Mathf.Clamp01(BuildingState.buildingProgress);
        }


        /// <summary>
        /// Every frame until finished, it flags missing builders when the site is awake and no
        /// villagers of the default profession exist.
        /// </summary>
        async UniTaskVoid UpdateConstructionUI()
        {
            while (!BuildingState.finished)
            {
                BuildingView.ShowMissingBuilders(!BuildingState.isSleeping &&
                                                 VillagersService.GetDefaultProfessionAmount() == 0);

                await Tasks.Yield(GetDestroyToken());
            }
        }


        /// <summary>
        /// Order matters: the building leaves the construction list and is marked finished before
        /// Finish registers it and starts its update routine; perks come last.
        /// </summary>
        void FinishConstruction()
        {
            LogInfo($"{this} construction finished");
            BuildingView.ConstructionFinished();
            BuildingsService.UnregisterConstruction(this);
            BuildingState.finished = true;
            Finish();
            OnConstructionFinished();
            ApplyPerks();
        }


        /// <summary>
        /// Shared final step for built, restored and instantly completed buildings: register, start
        /// slow updates, announce, then the subclass hook.
        /// </summary>
        protected void Finish()
        {
            Register();
            SetUpMainRoutine();
            FireFinishedEvents();
            OnFinished();
        }


        public override string ToString()
        {
            return
                $"{BuildingModel.Name} [{BuildingState.id}] at ({BuildingState.field.x} {BuildingState.field.y})";
        }


        protected T GetVillagerRole<T>(int id) where T : Role
        {
            return VillagersService.GetVillager(id).GetRole<T>();
        }


        /// <summary>
        /// Tears the building down. It marks it removed, disposes the view, optionally refunds and
        /// moves cysts away. A placed building leaves the grid unless it is lifted. An unfinished
        /// one leaves the construction list. Finished and unfinished placed buildings raise
        /// different removal events. The counters are zeroed before Destroy.
        /// </summary>
        public void Remove(bool refund)
        {
            LogInfo($"{this} removed");
            IsRemoved.Value = true;
            BuildingView.Dispose();

            if (refund)
                RefundMaterials();

            TransferCysts();

            if (BuildingState.placed)
            {
                if (!BuildingState.lifted)
                    ConstructionService.RemoveFromGrid(this);
                OnRemoved();
            }

            if (!BuildingState.finished)
                BuildingsService.UnregisterConstruction(this);

            if (BuildingState.finished)
            {
                Unregister();
                GameBlackboardService.FinishedBuildingRemoved.OnNext(this);
            }
            else if (BuildingState.placed)
            {
                GameBlackboardService.UnfinishedBuildingRemoved.OnNext(this);
            }

            BuildingState.builders = 0;
            BuildingState.villagersInside = 0;
            Destroy();
        }


        void TransferCysts()
        {
            if (HasBlight())
                GetBuildingBlight().TransferCysts();
        }


        /// <summary>
        /// A copy of the goods is taken first because ReturnDeliveredGoods iterates the live
        /// dictionary; the copied amounts are then removed, which empties the delivered goods. The
        /// returned goods are scaled by the refund rate.
        /// </summary>
        public void ResetConstruction()
        {
            BuildingState.buildingProgress = 0;

            var goodsToReset = DictionaryExtensions.Copy(BuildingState.deliveredGoods.goods);
            ReturnDeliveredGoods();

            foreach (var deliveredGood in goodsToReset)
            {
                BuildingState.deliveredGoods.Remove(deliveredGood.Key, deliveredGood.Value);
            }

            BuildingView.ResetConstruction(Size);
        }


        void RefundMaterials()
        {
            // Refunds depend on the model flag and settings; see ShouldRefundGoodsOnRemoval.
            if (!ShouldRefundGoodsOnRemoval()) return;

            ReturnDeliveredGoods();
        }


        /// <summary>
        /// Each delivered amount is multiplied by the building refund rate and stored in the main
        /// storage; for example, 10 wood at a rate of 0.5 is stored as 5.
        /// </summary>
        void ReturnDeliveredGoods()
        {
            foreach (var deliveredGood in BuildingState.deliveredGoods.goods)
            {
                StorageService.Main.Store(new Good(deliveredGood) *
                                                   EffectsService.GetBuildingRefundRate(BuildingModel.baseRefundRate));
            }
        }


        /// <summary>
        /// The model flag is a hard gate. An unfinished building is refunded when
        /// RefundRemovedConstruction is set, and otherwise falls back to RefundRemovedBuilding, as
        /// finished buildings do.
        /// </summary>
        public bool ShouldRefundGoodsOnRemoval()
        {
            if (!BuildingModel.refundMaterials)
                return false;

            if (!BuildingState.finished && Settings.RefundRemovedConstruction)
                return true;

            return Settings.RefundRemovedBuilding;
        }


        /// <summary>
        /// Placement on a field is allowed only on terrain types listed in the model.
        /// </summary>
        public virtual bool CanBePlacedOn(Rendania.View.Field field) => BuildingModel.allowedTerrains.Contains(field.Type);
        /// <summary>
        /// Ignored in harvest mode or during a tutorial. In destruction mode a click tries to
        /// destroy the building; otherwise it selects it and shows its entrance.
        /// </summary>
        public void Pick()
        {
            if (ShouldIgnoreClick())
                return;

            LogInfo($"{this} clicked");

            if (ModeService.BuildingDestructionMode.Value)
            {
                DestroyBuilding();
                return;
            }

            ShowEntrance();
            OnPicked();
        }

        public virtual bool CanBePicked() => true;


        bool ShouldIgnoreClick() => ModeService.HarvestMode.Value || TutorialService.IsActive();


        /// <summary>
        /// A building that cannot be destroyed only plays the failure sound.
        /// </summary>
        void DestroyBuilding()
        {
            if (!CanBeDestroyed())
            {
                SoundsManager.PlayFailedSound();
                return;
            }

            ExecuteManualDestroy().Forget();
        }


        /// <summary>
        /// Asks for confirmation unless the popup is skipped; on a yes it plays the destruction
        /// sound at the building and removes it with a refund.
        /// </summary>
        async UniTask ExecuteManualDestroy()
        {
            var proceed = ShouldIgnoreDestroyPopup();

            if (!proceed)
            {
                var popup = GetDecisionPopup();
                var text = GetManualDestroyPopupDesc();
                proceed = await popup.Show(GetText("GameUI_BuildingRemovalPopup_Header"), text);
            }

            if (proceed)
            {
                SoundsManager.Play3DSoundEffect(Sounds.BuildingDestroyed, Position);
                Remove(true);
            }
        }
        
        
        /// <summary>
        /// The popup is skipped when the model does not ask for it, or while the modifier key is
        /// held.
        /// </summary>
        bool ShouldIgnoreDestroyPopup()
        {
            if (!BuildingModel.showPopupToDestroy)
                return true;

            return InputService.IsTriggering(InputConfig.InputModifierMore);
        }


        /// <summary>
        /// The text is built from the main description, an optional cyst warning and a hint about
        /// the skip key.
        /// </summary>
        string GetManualDestroyPopupDesc() => GetManualDestroyMainDesc() + GetManualDestroyBlightDesc() + " " + GetManualDestroyKeyDesc();
        string GetManualDestroyKeyDesc() => GetText("GameUI_BuildingRemovalPopup_KeySufix", InputService.GetControlDisplayString(InputConfig.InputModifierMore));
        /// <summary>
        /// Uses the no-refund wording when nothing has been delivered, and otherwise lists the
        /// goods that would be refunded.
        /// </summary>
        string GetManualDestroyMainDesc() => BuildingState.deliveredGoods.Sum() == 0
                ? GetText("GameUI_BuildingRemovalPopup_None_Description", BuildingModel.displayName)
                : GetText("GameUI_BuildingRemovalPopup_Description", BuildingModel.displayName, GetRefundedGoodsText());


        /// <summary>
        /// Adds the cyst warning only for blighted buildings with at least one active cyst.
        /// </summary>
        string GetManualDestroyBlightDesc()
        {
            if (!HasBlight() || GetBuildingBlight().GetActiveCysts() == 0)
                return string.Empty;
           
            return " " + GetText("GameUI_BuildingRemovalPopup_CystsSufix", GetBuildingBlight().GetActiveCysts());
        }


        /// <summary>
        /// Lists each delivered good with a positive amount, scaled by the refund rate and prefixed
        /// by a space. A comma follows every entry whose key is not the dictionary's last key.
        /// </summary>
        string GetRefundedGoodsText()
        {
            var builder = new StringBuilder();

            foreach (var deliveredGood in BuildingState.deliveredGoods.goods)
            {
                if (deliveredGood.Value <= 0)
                    continue;

                builder.Append(' ');
                builder.Append((new Good(deliveredGood) * EffectsService.GetBuildingRefundRate(BuildingModel.baseRefundRate))
                    .ToIconNameString(Settings));

                if (deliveredGood.Key != BuildingState.deliveredGoods.goods.Keys.Last())
                    builder.Append(',');
            }

            return builder.ToString();
        }


        /// <summary>
        /// Destruction needs both the model flag and no block from a subclass.
        /// </summary>
        public bool CanBeDestroyed() => BuildingModel.destroyable && !IsRemovingBlocked();
        /// <summary>
        /// Game time since the last slow tick or since SetUpMainRoutine.
        /// </summary>
        protected float GetSlowDeltaTime() => GameTime - BuildingState.lastUpdate;


        /// <summary>
        /// Stores the world position and the grid field, whose x and y are floored from world x and
        /// z; (3.7, 0, -0.2) gives field (3, -1).
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            BuildingState.position = pos;
            BuildingState.field = CalculateIsoPosition(pos);
            transform.position = pos;
        }


        void RestoreSleep()
        {
            IsSleeping.Value = BuildingState.isSleeping;
        }


        Vector2Int GetCurrentSize() => GetSizeFor(IsRotated);


        /// <summary>
        /// Swaps the model's width and depth when rotated: a (2,3) model occupies (3,2).
        /// </summary>
        public Vector2Int GetSizeFor(bool isRotated)
        {
            if (isRotated)
                return new Vector2Int(BuildingModel.size.y, BuildingModel.size.x);

            return BuildingModel.size;
        }


        Vector2Int CalculateIsoPosition(Vector3 position)
        {
            return new Vector2Int(
                Mathf.FloorToInt(position.x),
                Mathf.FloorToInt(position.z)
            );
        }


        public virtual void PlayPlacedSound()
        {
            if (!BuildingModel.hasCustomPlacingSound)
                SoundsManager.Play3DSoundEffect(Sounds.BuildingPlaced, Position);
        }


        /// <summary>
        /// The looped effect asks ShouldStopBuildingSound each time to decide whether to stop.
        /// </summary>
        void PlayBuildingSound()
        {
            isPlayingConstructionSound = true;
            SoundsManager.Play3DLoopedSoundEffect(Sounds.BuildingConstruction, Position, ShouldStopBuildingSound);
        }


        /// <summary>
        /// Stops when the building is destroyed, finished or empty. The flag is cleared only in the
        /// last two cases, so a later builder can start the sound again.
        /// </summary>
        bool ShouldStopBuildingSound()
        {
            if (Destroyed)
                return true;

            var shouldStop = BuildingState.finished || BuildingState.villagersInside == 0;

            if (shouldStop)
                isPlayingConstructionSound = false;

            return shouldStop;
        }


        public void ShowEntrance()
        {
            if (!ShouldShowEntrance) return;
            BuildingView.SwitchEntranceIcon(true);
        }


        public void HideEntrance()
        {
            if (!ShouldShowEntrance) return;
            BuildingView.SwitchEntranceIcon(false);
        }


        /// <summary>
        /// Steps one quarter turn, backwards when the client preference reverses rotation, and
        /// wraps with modulus 4 through IntExtension.ModAbs before applying it.
        /// </summary>
        public void Rotate()
        {
            if (!BuildingModel.canRotate)
                return;

            Rotate(IntExtension.ModAbs(BuildingState.rotation + GetRotationDirection(),4));
            SoundsManager.PlaySoundEffect(Sounds.BuildingRotated);
        }


        int GetRotationDirection()
        {
            if (!ClientPrefsService.ReverseBuildingRotation.Value)
                return 1;

            return -1;
        }


        /// <summary>
        /// Stores the given value without wrapping; the model's canRotate flag still blocks it.
        /// </summary>
        public void Rotate(int rotation)
        {
            if (!BuildingModel.canRotate)
                return;

            BuildingState.rotation = rotation;
            BuildingView.ShowRotation(BuildingState.rotation, BuildingModel.size);
        }


        /// <summary>
        /// Picks a tooltip by state: unplaced buildings get the construction tooltip, destruction
        /// mode gets the removal tooltip, and everything else gets the normal tooltip.
        /// </summary>
        void IMapObject.Highlight()
        {
            if (!BuildingState.placed)
            {
                TooltipsService.Get<BuildingConstructionTooltip>()?.Show(this);
                return;
            }

            if (ModeService.BuildingDestructionMode.Value)
            {
                TooltipsService.Get<BuildingRemovalTooltip>()?.Show(this);
                return;
            }

            TooltipsService.Get<BuildingTooltip>()?.Show(this);
        }


        /// <summary>
        /// All three tooltips are hidden because the one shown may differ from what the current
        /// state would pick.
        /// </summary>
        void IMapObject.UnHighlight()
        {
            TooltipsService.Get<BuildingTooltip>()?.Hide(this);
            TooltipsService.Get<BuildingRemovalTooltip>()?.Hide(this);
            TooltipsService.Get<BuildingConstructionTooltip>()?.Hide(this);
        }


        /// <summary>
        /// Destroyed buildings are not focused.
        /// </summary>
        void IBroadcaster.Focus()
        {
            if (Destroyed)
                return;

            GameInputService.Focus(this, true);
        }


        void IBroadcaster.Dismiss()
        {
        }


        void FirePlacingEvents()
        {
            GameBlackboardService.BuildingPlacingStarted.OnNext(this);
        }


        void FirePlacedEvents()
        {
            GameBlackboardService.BuildingPlaced.OnNext(this);
        }


        void FirePlacingCanceledEvents()
        {
            GameBlackboardService.BuildingPlacingCanceled.OnNext(this);
        }


        void FireFinishedEvents()
        {
            GameBlackboardService.BuildingFinished.OnNext(this);
        }


        public void Show()
        {
            BuildingView.Show();
        }


        public void Hide()
        {
            BuildingView.Hide();
        }


        public void BuildingMoved() => OnMoved();
        /// <summary>
        /// Falls back to the entrance pose when no villager positioner is assigned.
        /// </summary>
        public Pose GetHookFor(AnimHookType animType)
        {
            if (villagersPositioner == null)
                return entrance.GetPose();

            return villagersPositioner.GetHookFor(animType, entrance).GetPose();
        }


        /// <summary>
        /// Pushes the current construction cost into the delivered-goods limits, good by good.
        /// </summary>
        public void UpdateConstructionCost()
        {
            var required = ConstructionService.GetConstructionCostFor(BuildingModel);

            foreach (var good in required)
            {
                BuildingState.deliveredGoods.UpdateLimits(good.name, good.amount);
            }
        }


        /// <summary>
        /// Only the type and size checks depend on DebugModes.Assertions; the subclass hook always
        /// runs.
        /// </summary>
        public virtual void Replace(BuildingModel replacement)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(replacement.GetType() == BuildingModel.GetType());
                Assert.IsTrue(replacement.size == BuildingModel.size);
            }

            OnReplaced(replacement);
        }


        public virtual bool CanBeDestroyedByRandomEffects() => BuildingModel.destroyableByEffects;
        bool IMapObject.BlocksField(int x, int y, int rotation) => BuildingModel.BlocksField(x, y, rotation);
        /// <summary>
        /// By default only unfinished buildings can sleep.
        /// </summary>
        public virtual bool CanSleep() => !BuildingState.finished;

        /// <summary>
        /// Does nothing if the building is already asleep. The state flag is set before the hook
        /// and the view, and the reactive property last.
        /// </summary>
        public void Sleep()
        {
            if (BuildingState.isSleeping)
                return;

            BuildingState.isSleeping = true;

            OnSleepStart();
            UpdateSleepingView();
            IsSleeping.Value = true;
        }


        /// <summary>
        /// Mirror of Sleep: does nothing when already awake.
        /// </summary>
        public void WakeUp()
        {
            if (!BuildingState.isSleeping)
                return;

            BuildingState.isSleeping = false;

            OnSleepEnd();
            UpdateSleepingView();
            IsSleeping.Value = false;
        }


        void UpdateSleepingView() => BuildingView.ShowSleeping(BuildingState.isSleeping);

        Vector2Int IMapObject.TransformField(int x, int y, int rotation) => BuildingModel.TransformField(x, y, rotation);


        /// <summary>
        /// Finds the entrance and the animation hooks under the ToRotate child.
        /// </summary>
        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(entrance, out entrance, "ToRotate/Entrance");
            this.EnsureComponent(villagersPositioner, out villagersPositioner, "ToRotate/AnimationsHooks");
        }


        void LogState()
        {
            // Dumps the whole state as JSON to the log.
            Log.Info(JSON.ToJson(BuildingState));
        }
    }

    /// <summary>
    /// Plain per-building data with public fields; the building classes read and write it directly.
    /// </summary>
    public class BuildingState
    {
        public int id;
        public string model;
        public Vector3 position;
        public Vector2Int field;
        public float buildingProgress;
        public int villagersInside;
        public bool placed;
        /// <summary>
        /// Lifted buildings are not removed from the grid again in Remove.
        /// </summary>
        public bool lifted;
        public bool finished;
        public int rotation;
        public float lastUpdate;
        public float placedTime;
        public float unscaledPlacedTime;
        public bool isSleeping;
        public int builders;
        public int constructionPriority;
        public LimitedGoodsCollection deliveredGoods;

        public BuildingState() { }

        /// <summary>
        /// deliveredGoods starts empty, with limits set by the required goods of the construction
        /// cost.
        /// </summary>
        public BuildingState(BuildingModel model, int id, int rotation, Good[] requiredGoods)
        {
            this.model = model.Name;
            this.id = id;
            this.rotation = rotation;
            this.deliveredGoods = new LimitedGoodsCollection(requiredGoods);
        }


        /// <summary>
        /// One new cyst state per cyst, tied to the building id.
        /// </summary>
        protected static BlightState CreateBlightState(int cysts, int id)
        {
            return new BlightState()
            {
                building = id,
                cysts = CreateCysts(cysts),
            };
        }

        /// <summary>
        /// A null model gives null; otherwise one engine state per model engine, each storing its
        /// index.
        /// </summary>
        public RainpunkEngineState[] CreateEnginesState(BuildingRainpunkModel model)
        {
            if (model == null)
                return null;
            
            var engines = new RainpunkEngineState[model.engines.Length];

            for (var i = 0; i < model.engines.Length; i++)
                engines[i] = new RainpunkEngineState
                {
                    index = i
                };
            
            return engines;
        }


        static CystState[] CreateCysts(int cysts)
        {
            var states = new CystState[cysts];
            for (int i = 0; i < cysts; i++)
                states[i] = new CystState();

            return states;
        }
    }

    /// <summary>
    /// Adds level and upgrade data for buildings with upgrade levels.
    /// </summary>
    public abstract class UpgradableBuildingState : BuildingState
    {
        public int level;
        public bool[][] upgrades;
        public int workersExtraCapacity;
        public float productionRateBonus;
        public float chanceForExtraProductionBonus;

        public UpgradableBuildingState() { }

        /// <summary>
        /// Creates one flag array per model level, each sized to that level's option count, with
        /// every option starting unchosen.
        /// </summary>
        public UpgradableBuildingState(UpgradableBuildingModel model, int id, int rotation, Good[] requiredGoods)
            : base(model, id, rotation, requiredGoods)
        {
            upgrades = new bool[model.levels.Length][];

            for (var i = 0; i < upgrades.Length; i++)
                upgrades[i] = new bool[model.levels[i].options.Length];
        }
    }
}
