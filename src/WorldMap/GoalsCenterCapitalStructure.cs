/*
 * Capital structure that, when clicked, pushes true into the blackboard's goals popup request
 * stream.
 */
using Rendania.Model.State;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.WorldMap {
  public class GoalsCenterCapitalStructure : CapitalStructure, IPointerClickHandler {

    public void OnPointerClick(PointerEventData eventData)
      => MB.BlackboardService.GoalsPopupRequested.OnNext(true);

  }
}
