/*
 * UI locations where a monitor indicator can be shown, with None as the zero value.
 */
using UnityEngine.Serialization;

namespace Rendania.Services {
  public enum MonitorIndicatorLocation {
    None,
    [FormerlySerializedAs("OrderButton")] OrdersButton,
    SeasonRewardsButton,
    ReputationRewardsButton,
    NewcomersButton,
    MarkTreesButton,
    HostilityHUD,
    UnmarkTreesButton
  }
}
