/*
 * Unlocks the serialized faction through the meta perks service when consumed. Text and icon come
 * from SimpleMetaReward.
 */
using Rendania.WorldMap.Model;
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Factions Activation")]
public class FactionsActivationMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  [SerializeField] FactionModel faction;

  protected override void OnConsume() {
    SO.MetaPerksService.UnlockFaction(faction);
  }

}
}
