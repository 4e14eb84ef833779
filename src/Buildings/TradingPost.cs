/*
 * Trading post building: SetUp or Restore supplies model and state, and the base building drives
 * placement through the overrides here. On registration it subscribes to trader arrivals and plays
 * a looped 3D sound at its centre until ShouldStopTraderLoop returns true. Picking it opens a
 * simple panel while it is unfinished, and the trader panel for the current main visit once it is
 * finished. On removal, its state is unregistered if it was placed and the removal is announced if
 * it was finished.
 */
using Cysharp.Threading.Tasks;
using Rendania;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Buildings.UI.Trade;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings {
[RequireComponent(typeof(TradingPostView))]
public class TradingPost : Building {
  #region Scene
    public TradingPostState state;
    public TradingPostModel model;
    public TradingPostView  view;
  #endregion

    // Building
    public override BuildingState BuildingState => state;
    public override BuildingView  BuildingView  => view;
    public override BuildingModel BuildingModel => model;

    public void SetUp(TradingPostModel model, TradingPostState state) {
      this.model = model;
      this.state = state;
    }

    public void Restore(TradingPostModel model, TradingPostState state) {
      SetUp(model, state);
      RestoreBuilding();
    }

    /// <summary>
    /// Moves the transform and the building's recorded position together before finishing manual
    /// placing.
    /// </summary>
    public void Place(Vector3 pos) {
      transform.position = pos;
      SetPosition(pos);
      ManualPlacingFinished();
    }

    /// <summary>
    /// The trader subscription is created at registration and tied to this object's lifetime
    /// through AddTo.
    /// </summary>
    protected override void Register() {
      GameMB.BuildingsService.Register(this);
      PrepareForEvents();
    }

    void PrepareForEvents() {
      GameMB.TradeService.OnTraderArrived
            .Subscribe(OnTraderArrived)
            .AddTo(this);
    }

    protected override void Unregister() {
      GameMB.BuildingsService.Unregister(this);
    }

    /// <summary>
    /// The removal event is sent only for a finished post, mirroring OnFinished.
    /// </summary>
    protected override void OnRemoved() {
      if (state.placed) {
        GameMB.StateService.Unregister(state);
      }
      if (state.finished) {
        GameMB.GameBlackboardService.TradingPostRemoved.OnNext(this);
      }
    }

    protected override void OnPicked() {
      if (!state.finished) {
        SimplePanel.Instance.Show(this);
      }
      else {
        TraderPanel.Instance.Show(GameMB.TradeService.GetCurrentMainVisit(), true);
      }
    }

    protected override void OnPlacingStarted() {
      view.ShowPlacingStarted(this);
    }

    protected override void OnPlaced() {
      view.ShowPlaced();
    }

    protected override void OnFinished() {
      GameMB.GameBlackboardService.TradingPostFinished.OnNext(this);
    }

    protected override void RegisterState() {
      GameMB.StateService.Register(state);
    }

    /// <summary>
    /// Overridden empty, so the trading post does nothing on slow updates.
    /// </summary>
    protected override void OnSlowUpdate() { }

    void OnTraderArrived() {
      MB.SoundsManager.Play3DLoopedSoundEffect(MB.Sounds.TradingPostActiveLoop,
                                               Center,
                                               ShouldStopTraderLoop);
    }

    /// <summary>
    /// Checked by the sound manager; the loop stops once the post is destroyed or removed, or the
    /// main trader is no longer in the village.
    /// </summary>
    bool ShouldStopTraderLoop() {
      return Destroyed || IsRemoved.Value || !GameMB.TradeService.IsMainTraderInTheVillage();
    }

  #region Editor

    protected override void EditorSetUp() {
      base.EditorSetUp();
      this.EnsureComponent(out view);
    }
    #endregion
}
}
