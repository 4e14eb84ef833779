/*
 * Goals asset with a legacy category label and an active flag that defaults to true.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Goals" )]
  public class GoalsConfig : SO
  {
    public LabelModel legacyCategory;
    public bool isActive = true;
  }
}
