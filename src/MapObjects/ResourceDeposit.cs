/*
 * Places a resource deposit on the map from saved state, resolves its model and registers it with
 * DepositsService. Villagers reserve it through AddWorker, and each Gather spends one charge. When
 * the charges run out, the deposit goes inactive: a model that can regenerate hides and later
 * refills on timers, and any other is removed after the depletion animation. A deposit gets its
 * charges only when SetAvailable runs. Clicks open the deposit panel or, in building destruction
 * mode, ask for confirmation and then deplete the deposit by hand.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.MapObjects.Tooltips;
using Rendania.MapObjects.UI;
using Rendania.View;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.MapObjects
{
    [RequireComponent(typeof(ResourceDepositView))]
    public class ResourceDeposit : GameMB, IMapObject
    {
        [SerializeField] private ResourceDepositView view;
        /// <summary>
        /// Seconds before the view hides (regenerating deposits) or the object is destroyed (all
        /// others).
        /// </summary>
        [SerializeField] private float depletionAnimLength = 3;
        /// <summary>
        /// Optional; without it, GetHookFor falls back to the deposit's own pose.
        /// </summary>
        [SerializeField] VillagersPositioner villagersPositioner;

        public ResourceDepositState State { get; private set; }
        public ResourceDepositModel Model { get; private set; }

        public ResourceDepositView View => view;
        public bool IsRotated => false;

        public bool IsTraversable => false;
        public bool BlocksSmallObjects => false;
        public Vector2Int Size => Model.size;
        public Vector2Int Field => State.position;
        public Vector3 Center => Position + new Vector3(Size.x / 2f, 0, Size.y / 2f);
        public int Rotation => 0;

        public void SetUp(ResourceDepositState state)
        {
            State = state;

            SetUpPosition();
            SetModel();
            SetUpView();
            Register();
        }

        void SetUpPosition() => transform.position = State.position.ToWorld();

        void SetModel() => Model = MB.Settings.GetResourceDeposit(State.model);

        void SetUpView() => view.SetUp(Model, State.isAvailable);

        void Register() => DepositsService.Register(this);

        public void ShowGathering() => view.ShowGatheringStarted();

        public void BreakGathering() => view.ShowGatheringStopped();

        /// <summary>
        /// A finished gather also ends that gatherer's count in the view. With 3 charges, the third
        /// gather leaves chargesLeft at 0 and triggers depletion.
        /// </summary>
        public void Gather()
        {
            RemoveCharge();
            view.ShowGatheringStopped();
            CheckForDepletion();
        }

        void RemoveCharge()
        {
            // Clamped at zero, so a gather on an empty deposit keeps it at 0, though the
            // charge-used event still fires.
            State.chargesLeft = Mathf.Max(0, State.chargesLeft - 1);
            GameMB.DepositsService.OnChargeUsed.OnNext(this);
        }

        void CheckForDepletion()
        {
            if (!IsDepleted()) return;

            Deplete();
        }

        void Deplete()
        {
            // Marked inactive first, so CanBeGathered and clicks refuse the deposit during the
            // animation or the regeneration wait.
            State.isActive = false;

            if (Model.canRegenerate) SetUpRegeneration();
            else Remove(depletionAnimLength);
        }
        
        public string GetProducedGood() => Model.GoodName;
        public string GetAnimFlag() => Model.villagerAnimationFlag;

        bool IsDepleted() => State.chargesLeft <= 0;

        void SetUpRegeneration()
        {
            // The view is hidden after the animation, and regeneration reactivates it after
            // regenerationTime; AddTo ends both timers if the object is destroyed.
            MB.RXService.Timer(depletionAnimLength).Subscribe(view.Hide).AddTo(this);
            // Both timers start at depletion, so regenerationTime is counted from then and not
            // from the moment the view hides.
            MB.RXService.Timer(Model.regenerationTime).Subscribe(Regenerate).AddTo(this);
        }

        void Regenerate()
        {
            // Regeneration is only scheduled for models that can regenerate.
            if (DebugModes.Assertions) Assert.IsTrue(Model.canRegenerate);

            // Refills to the maxCharges fixed when the deposit became available.
            State.chargesLeft = State.maxCharges;
            State.isActive = true;
            view.Show();
        }

        public void AddWorker(int worker)
        {
            // Workers are villager IDs in a set; a duplicate add or an absent remove is only
            // checked when assertions are on.
            if (DebugModes.Assertions) Assert.IsFalse(State.workers.Contains(worker));
            State.workers.Add(worker);
        }

        public void RemoveWorker(int worker)
        {
            if (DebugModes.Assertions) Assert.IsTrue(State.workers.Contains(worker));
            State.workers.Remove(worker);
        }

        /// <summary>
        /// Accepts another worker only while workers are fewer than the charges left, so each
        /// worker has a charge to take. With 2 charges and 2 workers, a third is refused.
        /// </summary>
        public bool CanBeGathered(GathererHutRecipeModel recipe) => IsActive() &&
                                                                    State.workers.Count < State.chargesLeft &&
                                                                    IsRecipeGoodEnough(recipe);

        public bool IsRecipeGoodEnough(GathererHutRecipeModel recipe) =>
            recipe.grade.level >= Model.minGradeToCollect.level;

        public bool IsActive() => State.isActive;

        public void Remove(float time = 0)
        {
            // Workers are notified while their IDs are still in State, then the deposit is
            // unregistered. Destruction itself waits time seconds.
            ClearWorkers();
            DepositsService.Unregister(this);
            Destroy(gameObject, time);
        }

        void ClearWorkers()
        {
            foreach (var villagerID in State.workers)
                VillagersService.GetVillager(villagerID).GetRole<Gatherer>().ReactToDestroyedResource();
        }

        public Pose GetHookFor(AnimHookType animType)
        {
            if (villagersPositioner == null) return transform.GetPose();

            return villagersPositioner.GetHookFor(animType, transform).GetPose();
        }

        public void SetAvailable()
        {
            if (State.isAvailable) return;

            State.isAvailable = true;
            State.maxCharges = GetMaxCharges();
            State.chargesLeft = State.maxCharges;
            View.ShowAvailable(true);
        }
        
        /// <summary>
        /// At least one charge even when the bonus is negative: 3 charges with a bonus of -5 give
        /// 1.
        /// </summary>
        int GetMaxCharges() => Mathf.Max(1, Model.charges + EffectsService.GetRawDepositsChargesBonus(Model.type));

        bool IMapObject.CanBePlacedOn(Field field) => true;

        void IMapObject.Pick()
        {
            if (ShouldIgnoreClick()) return;
            if (ShouldDepleteOnPick())
            {
                RemoveManually();
                return;
            }

            DepositPanel.Instance.Show(this);
        }

        /// <summary>
        /// Clicks do nothing on unavailable or depleted deposits, in harvest mode, or during a
        /// tutorial.
        /// </summary>
        bool ShouldIgnoreClick() => !State.isAvailable ||
                                   !State.isActive ||
                                   ModeService.HarvestMode.Value ||
                                   MB.TutorialService.IsActive();

        bool ShouldDepleteOnPick()
        {
            // Destruction mode applies only to deposits already available.
            if (!State.isAvailable) return false;
            return ModeService.BuildingDestructionMode.Value;
        }

        void RemoveManually() => ExecuteManualDestroy().Forget();

        /// <summary>
        /// Waits for the confirmation popup. On confirm it plays the removal sound and runs the
        /// normal depletion, so a regenerating deposit comes back instead of being destroyed.
        /// </summary>
        async UniTask ExecuteManualDestroy()
        {
            var ok = await GetDecisionPopup()
                .Show(
                    GetText("GameUI_BuildingRemovalPopup_Header"),
                    GetText("GameUI_ResourcesRemovalPopup_Description", Model.displayName)
                );

            if (!ok) return;

            MB.SoundsManager.PlaySoundEffect(Sounds.ResourceRemoved);
            Deplete();
        }

        void IMapObject.Unpick()
        {
        }

        bool IMapObject.CanBePicked() => true;

        void IMapObject.Highlight()
        {
            // The tooltip appears only for deposits that are both active and available.
            if (!IsActive() || !State.isAvailable) return;

            MB.TooltipsService.Get<ResourceDepositTooltip>()?.Show(this);
        }

        void IMapObject.UnHighlight() => MB.TooltipsService.Get<ResourceDepositTooltip>()?.Hide(this);

        bool IMapObject.BlocksField(int x, int y, int rotation) => true;

        Vector2Int IMapObject.TransformField(int x, int y, int rotation) => new Vector2Int(x, y);

        public override string ToString() => $"{Model.Name} on {Field}";

        private void EditorSetUp()
        {
            this.EnsureComponent(view, out view);
            this.EnsureComponent(villagersPositioner, out villagersPositioner, "Container/ToRotate/AnimationsHooks");
        }
    }

    /// <summary>
    /// Saved state of a deposit. workers holds villager IDs, and Rect is kept out of JSON.
    /// </summary>
    public class ResourceDepositState
    {
        public int id;
        public Vector2Int position;
        public Vector2Int size;
        public string model;
        public int prio;
        public int chargesLeft;
        public int maxCharges;
        public bool isAvailable;
        public bool isActive = true;
        public HashSet<int> workers = new HashSet<int>();

        [Newtonsoft.Json.JsonIgnore] private RectInt rect;

        [Newtonsoft.Json.JsonIgnore]
        public RectInt Rect
        {
            get
            {
                // Built on first read, with zero width meaning not yet built. The cached rect does
                // not follow later changes to position or size.
                if (rect.width == 0) rect = new RectInt(position.x, position.y, size.x, size.y);

                return rect;
            }
        }
    }
}
