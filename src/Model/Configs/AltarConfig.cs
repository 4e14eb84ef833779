/*
 * Asset holding altar settings: a localized death reason, two text tag names, a per-villager price
 * step of 20 and an effects option count of 3.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Altar Config" )]
  public class AltarConfig : SO
  {
    public LocaText villagerDeathReason;
    public string metaValueTextTag = "metaValue";
    public string villagersTextTag = "villager";
    public int priceIncreaseForVillager = 20;

    public int effectsOptions = 3;
  }
}
