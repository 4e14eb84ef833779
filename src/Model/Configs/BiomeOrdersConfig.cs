/*
 * Per-biome order settings: a timed-orders range, the order slots and a pick count of 3 by
 * default.
 */
using Rendania.Model.Orders;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Biome Orders" )]
  public class BiomeOrdersConfig : SO
  {
    public Vector2Int timedOrders;
    public OrderSlotModel[] ordersSlots;
    public int picks = 3;

  }
}
