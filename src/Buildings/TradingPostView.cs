/*
 * View for the trading post that shows a plan overlay while placing starts and hides it once the
 * post is placed.
 */
using UnityEngine;

namespace Rendania.Buildings {
public class TradingPostView : BuildingView {
  #region Scene
    [SerializeField] SimplePlanOverlay planOverlay;
  #endregion

    public void ShowPlacingStarted(TradingPost tradingPost) {
      planOverlay.Show(tradingPost);
    }

    public void ShowPlaced() {
      planOverlay.Hide();
    }

  #region Editor

    public override void EditorSetUp() {
      base.EditorSetUp();
      // Ensured after the base setup, unlike in StorageView.
      this.EnsureComponent(out planOverlay);
    }
    #endregion
}
}
