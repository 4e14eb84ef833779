/*
 * Embark settings: preparation points, the caravan count, a villager amount range of 8 to 9 by
 * default, and fixed and randomized caravan goods and effects tables.
 */
using Rendania.Buildings;
using Rendania.Controller.Generator;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Embark" )]
  public class EmbarkConfig : SO
  {
    public int preparationPoints;
    public int initialCaravans = 1;
    public Vector2Int embarkVillagersAmount = new( 8, 9 );
    public GoodRef[] caravanGoodsAlwaysIncluded;
    public GoodsTable[] caravanGoodsRandomized;
    public EffectsTable[] caravanEffectsRandomized;
  }
}
