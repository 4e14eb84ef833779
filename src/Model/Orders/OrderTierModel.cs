using UnityEngine;

namespace Rendania.Model.Orders
{
  /// <summary>
  /// Order tier asset; pickable defaults to true.
  /// </summary>
  [CreateAssetMenu(menuName = "Order Tier")]
  public class OrderTierModel : SO, IPreviewableModel
  {
    Sprite IPreviewableModel.Icon => null;

    public bool pickable = true;
    public Sprite toPickBG;
  }
}
