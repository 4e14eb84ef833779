/*
 * Asset with one demo setting: whether the landing popup is enabled.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Demo" )]
  public class DemoConfig : SO
  {
    public bool landingPopupEnabled;
  }
}
