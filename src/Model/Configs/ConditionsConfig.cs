/*
 * Asset that holds six model tags for conditions: blight, grass, ore, trade, rainpunk and storage
 * haulers.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Conditions" )]
  public class ConditionsConfig : SO
  {
    public ModelTag blightTag;
    public ModelTag grassTag;
    public ModelTag oreTag;
    public ModelTag tradeTag;
    public ModelTag rainpunkTag;
    public ModelTag storageHaulersTag;
  }
}
