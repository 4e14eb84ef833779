/*
 * Capital structure that, when clicked, pushes true into the world blackboard's capital upgrade
 * panel request stream.
 */
using UnityEngine.EventSystems;

namespace Rendania.WorldMap {
  public class CitadelCapitalStructure : CapitalStructure, IPointerClickHandler {

    public void OnPointerClick(PointerEventData eventData)
      => WorldMB.WorldBlackboardService.CapitalUpgradePanelRequested.OnNext(true);

  }
}
