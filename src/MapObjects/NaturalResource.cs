/*
 * Represents one gatherable resource on the map and holds its saved NaturalResourceState, its
 * settings model and its view. SetUp must run first: it places the object at its field, loads the
 * model named in the state, restores the harvest highlight and registers with the resources
 * service. Villagers reserve a charge with AddWorker and spend it through Gather. When charges
 * reach zero the resource is depleted, then either regenerates after a timer or is removed and
 * destroyed after the depletion animation. It also acts as a 1x1 blocking map object and hands out
 * villager poses through its VillagersPositioner.
 */
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.MapObjects.Tooltips;
using static Rendania.Services.Serviceable;
using Rendania.View;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.MapObjects
{
[RequireComponent(typeof(NaturalResourceView))]
public class NaturalResource : GameMB, IMapObject
{
    [SerializeField] private NaturalResourceView    view;
    [SerializeField] private VillagersPositioner    villagersPositioner;
    /// <summary>
    /// Seconds given to the depletion animation before the view is hidden or the object destroyed.
    /// </summary>
    [SerializeField] private float                  depletionAnimLength = 3f;
    
    public NaturalResourceState State   { get; private set; }
    public NaturalResourceModel Model   { get; private set; }
    public NaturalResourceView  View    => view;

    public bool             IsRotated           => false;
    public bool             IsTraversable       => false;
    public bool             BlocksSmallObjects  => false;
    public Vector2Int       Size                => Constants.Vector2IntOne;
    public Vector2Int       Field               => State.position;
    /// <summary>
    /// For the 1x1 size this is Position offset by (0.5, 0, 0.5).
    /// </summary>
    public Vector3          Center              => Position + new Vector3(Size.x / 2f, 0, Size.y / 2f);
    public int              Rotation            => 0;
    

    public void SetUp(NaturalResourceState state)
    {
        State = state;
                 
        SetUpPosition();
        SetModel();
        SetUpView();

        // Registration comes last, so the service receives a resource whose state, model and view
        // are already set.
        Register();
    }

    private void SetUpPosition()
    {
        transform.position = State.position.ToWorld();
    }

    private void SetModel()
    {
        Model = GameMB.Settings.GetNaturalResource(State.model);
    }

    private void SetUpView()
    {
        View.SetUp(Field);

        if (State.isMarked)
            HighlightForHarvest();
    }

    private void Register()
    {
        GameMB.ResourcesService.RegisterResource(this);
    }

    public void ShowGathering()
    {
        View.ShowGatheringStarted();
    }

    public void BreakGathering()
    {
        View.ShowGatheringStopped();
    }

    public void Gather()
    {
        RemoveCharge();
        View.ShowGatheringStopped();
        CheckForDepletion();
    }

    private void RemoveCharge()
    {
        // Clamped so extra gathers never push charges below zero.
        State.chargesLeft = Mathf.Max(0, State.chargesLeft - 1); 
    }

    private void CheckForDepletion()
    {
        if (!IsDepleted())
            return;

        Deplete();
    }

    private void Deplete()
    {
        State.isActive = false;
        View.ShowDepleted();
        PlayDepletedSound();

        // Regenerating resources stay in place but inactive; others are removed once the depletion
        // animation has had time to play.
        if (Model.canRegenerate)
            SetUpRegeneration();
        else
            Remove(depletionAnimLength);
    }

    public string GetAnimFlag()
    {
        return Model.villagerAnimationFlag;
    }

    private bool IsDepleted()
    {
        return State.chargesLeft <= 0;
    }

    private void SetUpRegeneration()
    {
        // Both timers start at depletion, so regenerationTime is counted from depletion, not from
        // when the view hides. Both subscriptions are tied to this object and end with it.
        RXService.Timer(depletionAnimLength)
            .Subscribe(_ => View.Hide()).AddTo(this);

        RXService.Timer(Model.regenerationTime)
            .Subscribe(_ => Regenerate()).AddTo(this);
    }

    private void Regenerate()
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(Model.canRegenerate);

        // Refills to the model's full charge count.
        State.chargesLeft = Model.charges;
        State.isActive = true;
        View.Show();
    }

    public void AddWorker(int worker)
    {
        if (DebugModes.Assertions)
        {
            Assert.IsTrue(CanBeGathered());
            Assert.IsFalse(State.workers.Contains(worker));
        }

        State.workers.Add(worker);
    }

    public void RemoveWorker(int worker)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(State.workers.Contains(worker));

        State.workers.Remove(worker);
    }

    public bool CanBeGathered()
    {
        // Each worker reserves one charge. With 3 charges left and 2 workers, a third worker can
        // be added; with 3 workers, a fourth cannot.
        return IsActive() && (State.workers.Count < State.chargesLeft);
    }

    public bool IsActive()
    {
        return State.isActive;
    }

    public void Remove(float time = 0f)
    {
        // Unregisters at once; the object itself is destroyed only after the delay.
        GameMB.ResourcesService.UnregisterResource(this);
        ClearWorkers();
        DestroyResource(time).Forget();
    }

    private async UniTaskVoid DestroyResource(float delay)
    {
        // The delay is cancelled with the object's destroy token.
        await Tasks.DelaySec(delay, GetDestroyToken());
        View.Dispose();
        Destroy();
    }
    
    public void PlayGatheringSound()
    {
        SoundsManager.Play3DSoundEffect(Model.gatheringSound?.GetNext(), Position);
    }

    public void PlayDepletedSound()
    {
        SoundsManager.Play3DSoundEffect(Model.finalSound?.GetNext(), Position);
    }

    private void ClearWorkers()
    {
        // Workers whose villagers no longer exist are skipped; the rest have their Forager role
        // told that the resource is gone.
        foreach (int w in State.workers)
        {
            if (GameMB.VillagersService.Villagers.ContainsKey(w))
                GameMB.VillagersService.GetVillager(w).GetRole<Forager>().ReactToDestroyedResource();
        }
    }

    public void Mark()
    {
        // Early returns make Mark and Unmark idempotent, so the highlight is never applied or
        // removed twice.
        if (IsMarked())
            return;

        State.isMarked = true;
        HighlightForHarvest();
    }

    public void Unmark()
    {
        if (!IsMarked())
            return;

        State.isMarked = false;
        UnHighlightFromHarvest();
    }

    public bool IsMarked()
    {
        return State.isMarked;
    }

    public void HighlightForHarvest()
    {
        View.ShowHighlight(this);
    }

    public void UnHighlightFromHarvest()
    {
        View.HideHighlight(this);
    }

    public void SetAsOnEdge()
    {
        View.ShowAsOnEdge();
    }

    public void SetAsCovered()
    {
        View.ShowAsCovered();
    }

    #region IMapObject

    bool IMapObject.CanBePlacedOn(Field field)
    {
        return true;
    }

    void IMapObject.Pick()
    {
        // Picking removes the resource only when the natural resources debug mode is on.
        if (DebugModes.NaturalResources)
            Remove();
    }

    void IMapObject.Unpick()
    {

    }

    bool IMapObject.CanBePicked()
    {
        return DebugModes.NaturalResources;
    }

    void IMapObject.Highlight()
    {
        // No tooltip is shown for depleted resources or while harvest mode is active.
        if (!IsActive() || GameMB.ModeService.HarvestMode.Value)
            return;

        TooltipsService.Get<NaturalResourceTooltip>()?.Show(this);
    }

    void IMapObject.UnHighlight()
    {
        TooltipsService.Get<NaturalResourceTooltip>()?.Hide(this);
    }

    bool IMapObject.BlocksField(int x, int y, int rotation)
    {
        return true;
    }

    Vector2Int IMapObject.TransformField(int x, int y, int rotation)
    {
        return new Vector2Int(x, y);
    }

    #endregion

    #region IHookable 

    public Pose GetHookFor(AnimHookType animType)
    {
        // Without a positioner, villagers use the resource's own transform; the positioner also
        // falls back to it when no hook is reachable.
        if (villagersPositioner == null)
            return GetPose(transform);

        return GetPose(villagersPositioner.GetHookFor(animType, transform));
    }

    private Pose GetPose(Transform from)
    {
        return new Pose(from.position, from.rotation);
    }

    #endregion

    private void EditorSetUp()
    {
        this.EnsureComponent(view, out view);
        this.EnsureComponent(villagersPositioner, out villagersPositioner, "Container/ToRotate/AnimationsHooks");
        View.EditorSetUp();
    }

    private void LogAvailability()
    {
        // Compares the state's availability flag with whether the service lists this resource as
        // available for its good.
        Log.Info($"State: {State.isAvailable}\nService: {GameMB.ResourcesService.AvailableResources[Model.RefGoodName].Contains(this)}", null);
    }
}
}
