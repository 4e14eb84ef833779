/*
 * Need category asset with an icon, a display name and two flags, solveHunger and isHouseBased.
 */
using Rendania.Model.Needs;
using UnityEngine;

namespace Rendania.Model
{
  [CreateAssetMenu(menuName = "Rendania/Need Category")]
  public class NeedCategoryModel : SO
  {
    public Sprite icon;
    public bool solveHunger;
    public bool isHouseBased;
    public LocaText displayName;
  }
}
