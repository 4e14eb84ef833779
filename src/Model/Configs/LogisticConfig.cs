/*
 * Asset with one logistics value, the maximum local storage distance, 6 by default.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Logistic Config" )]
  public class LogisticConfig : SO
  {
    public float maxLocalStorageDistance = 6;
  }
}
