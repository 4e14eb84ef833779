/*
 * A cart actor that is either restored from a saved CartState or set up fresh for a production
 * building. Its model's type picks the role: a storage cart or a hauler. After setup, a UniRx
 * interval runs SlowUpdate every half second, and it runs once more when the game is ready. Each
 * tick refreshes the nav speed from the roads service. When the role is idle, the tick asks the
 * role for a task or sends the cart back to its workplace under a cancellable idle token. Dying
 * stops the ticks and the role, shows the death, then unregisters and destroys the object after a
 * delay.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.UI;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Services;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using UnityEngine.AI;

namespace Rendania.Characters.Carts {
  public class Cart : Actor {
    /// <summary>
    /// Seconds between slow updates, passed to RXService.Interval.
    /// </summary>
    private const float updateDelta = .5f;

    [SerializeField] private CartView view;

    public CartState state;
    public CartModel model;
    public CartRole role;

    private IDisposable mainRoutine;
    /// <summary>
    /// Non-null only while a walk back to the workplace is pending. IsIdling reads it, and
    /// PrepareIdleToken asserts it is null before creating a new one.
    /// </summary>
    private CancellationTokenSource idleCancellationToken;

    public override ActorState ActorState => state;
    public override ActorView ActorView => view;


    /// <summary>
    /// Order matters here. The model must load before GetRoleFromState switches on model.type, and
    /// the role finds its own saved state by the cart's Id. Unlike SetUp, this does not register
    /// the CartState with StateService.
    /// </summary>
    public void Restore( CartState state ) {
      this.state = state;

      RestorePose();
      SetUpModel();
      SetUpRole( GetRoleFromState() );
      GameMB.CartsService.Register( this );

      role.Restore();
      SetUpUpdates();
    }

    /// <summary>
    /// state.model must already hold the model name, because SetUpModel reads it before
    /// SetUpInitialState runs. CreateNewRole then switches on the loaded model's type, and the new
    /// state is registered with StateService.
    /// </summary>
    public void SetUp( ProductionBuilding building ) {
      SetUpModel();
      SetUpInitialState( building );
      SetUpRole( CreateNewRole( building ) );

      GameMB.CartsService.Register( this );
      GameMB.StateService.Register( state );
      SetUpUpdates();
    }

    private void SetUpInitialState( ProductionBuilding building ) {
      state.id = GameMB.StateService.GetUniqueId();
      state.workId = building.Id;
      state.arrivalTime = GameMB.GameTime;
    }

    private void SetUpModel() {
      model = MB.Settings.GetCart( state.model );
    }

    private void SetUpRole( CartRole role ) {
      this.role = role;
    }

    private CartRole CreateNewRole( ProductionBuilding building ) {
      switch ( model.type ) {
        case CartType.Storage:
          return new ProductionStorageCart( this, building );
        case CartType.Hauler:
          return new HaulerCart( this, building );
        default:
          // Any cart type other than Storage or Hauler is rejected here and in GetRoleFromState.
          throw new NotImplementedException( model.type.ToString() );
      }
    }

    private CartRole GetRoleFromState() {
      switch ( model.type ) {
        case CartType.Storage:
          return new ProductionStorageCart( this, GameMB.StateService.Actors.storageCarts.GetById( Id ) );
        case CartType.Hauler:
          return new HaulerCart( this, GameMB.StateService.Actors.haulersCarts.GetById( Id ) );
        default:
          throw new NotImplementedException( model.type.ToString() );
      }
    }

    private void SetUpUpdates() {
      state.lastUpdate = GameMB.GameTime;
      // The subscription is kept so that MakeLastBreath and OnDisable can stop the ticks.
      mainRoutine = MB.RXService.Interval( updateDelta, true )
        .Subscribe( SlowUpdate );
      CallWhenGameReady( OnGameReady );
    }

    private void OnGameReady() {
      SlowUpdate( 0 );
    }

    /// <summary>
    /// The tick count from the interval is ignored; OnGameReady simply passes 0.
    /// </summary>
    private void SlowUpdate( long delta ) {
      UpdateSpeed();
      UpdateState();
      state.lastUpdate = GameMB.GameTime;
    }

    /// <summary>
    /// Acts only when the cart is alive, not confused and its role is idle. After LookForNewTask, a
    /// role that took a job is no longer ready, so any pending walk home is cancelled. A role still
    /// without a job starts a return trip unless one is already pending.
    /// </summary>
    private void UpdateState() {
      if ( !IsReadyForTasks() )
        return;

      if ( DebugModes.Assertions ) {
        Assert.IsTrue( state.carriedGood.IsNone(),
          $"{this} is Idle but it still caries {state.carriedGood} with him" );
      }

      role.LookForNewTask();

      // Useful for Working carts becoming reasigned to hauling (can be better restructured)
      if ( !IsReadyForTasks() )
        CancleIdling();

      if ( IsReadyForTasks() && !IsIdling() )
        ReturnToBuilding();
    }

    /// <summary>
    /// The idle token lets UpdateState cancel this walk when a task arrives. PrepareIdleToken
    /// asserts that no earlier token exists, and UpdateState calls this only when IsIdling is
    /// false.
    /// </summary>
    public void ReturnToBuilding() {
      PrepareIdleToken();
      role.GoTo( GetWorkplace(), AnimHookType.Cart, idleCancellationToken ).Forget();
    }

    public bool IsReadyForTasks() {
      return state.isAlive && IsNotConfused() && role.IsReadyForTask();
    }

    private void UpdateSpeed() {
      navAgent.speed = GameMB.RoadsService.GetSpeedFor( this );
    }

    public Building GetWorkplace() {
      return GameMB.BuildingsService.GetBuilding( state.workId );
    }

    public ProfessionModel GetWorkplaceProfession() {
      return GetWorkplace().BuildingModel.Profession;
    }

    private void PrepareIdleToken() {
      Assert.IsNull( idleCancellationToken );
      idleCancellationToken = new CancellationTokenSource();
    }

    /// <summary>
    /// Cancels the pending walk home, if any, and clears the token so IsIdling turns false.
    /// </summary>
    private void CancleIdling() {
      idleCancellationToken?.Cancel();
      idleCancellationToken = null;
    }

    private bool IsIdling() => idleCancellationToken != null;

    public override float GetSpeedFactor() {
      return 1;
    }

    /// <summary>
    /// A fire-and-forget wrapper around DieAsync; a cart that is already dead is ignored.
    /// </summary>
    public void Die( bool showDying = true, float duration = 25, SoundModel extraSound = null ) {
      if ( !state.isAlive )
        return;

      // The duration is passed on, so the game object is destroyed that long after the yield.
      DieAsync( showDying, duration, extraSound ).Forget();
    }

    public async UniTask DieAsync( bool showDying = true, float duration = 25, SoundModel extraSound = null ) {
      if ( !state.isAlive )
        return;

      Log.Info( $"{this} will die" );
      // isAlive is cleared before any await, so a second Die or DieAsync call returns early and
      // IsReadyForTasks stops further task logic.
      state.isAlive = false;

      await MakeLastBreath( showDying, duration, extraSound );
    }

    /// <summary>
    /// Ticks and the role are stopped before the yield. Unregistering waits one yield bound to the
    /// destroy token, and the GameObject is then destroyed after duration seconds (25 by default).
    /// </summary>
    private async UniTask MakeLastBreath( bool showDying, float duration, SoundModel sound ) {
      mainRoutine.Dispose();
      role.Dispose();
      navAgent.isStopped = true;
      view.ShowDying( showDying, sound );
      await Tasks.Yield( GetDestroyToken() );

      GameMB.CartsService.Unregister( this );
      GameMB.StateService.Unregister( state );
      Destroy( gameObject, duration );
    }

    protected override void OnPicked() {
      CartPanel.Instance.Show( this );
    }

    /// <summary>
    /// Disabling the component also stops the ticks; the null check covers a cart disabled before
    /// SetUpUpdates ran.
    /// </summary>
    private void OnDisable() {
      mainRoutine?.Dispose();
    }

    public void ShowPicked() {
      view.ShowPicked( state.isAlive );
    }

    public void ShowCarriedGood() {
      cargoContainer.SetActive( true );
    }

    public void HideCarriedGood() {
      cargoContainer.SetActive( false );
    }
  }

  [Serializable]
  public class CartState : ActorState {
    /// <summary>
    /// Name of the cart model; SetUpModel looks it up in the settings.
    /// </summary>
    public string model;
  }
}
