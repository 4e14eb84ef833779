/*
 * View for storage buildings that shows a plan overlay while placing starts and hides it once the
 * building is placed.
 */
using UnityEngine;

namespace Rendania.Buildings {
public class StorageView : ProductionBuildingView {
  #region Scene
    [SerializeField] SimplePlanOverlay planOverlay;
  #endregion

    public void ShowPlacingStarted(Building building) {
      planOverlay.Show(building);
    }

    public void ShowPlaced() {
      planOverlay.Hide();
    }

  #region Editor

    public override void EditorSetUp() {
      // The overlay is ensured before the base setup, unlike in TradingPostView.
      this.EnsureComponent(out planOverlay);
      base.EditorSetUp();
    }

    #endregion
}
}
