/*
 * One possible part of a seal kit: display data, the order created for it, and the prefab
 * SealKitView shows once it is chosen.
 */
using Rendania.Model;
using Rendania.Model.Orders;
using UnityEngine;

namespace Rendania.Buildings
{
    public class SealPartModel
    {
        public Sprite icon;
        public LocaText displayName;
        public LocaText description;
        public OrderModel order;
        public GameObject prefab;
    }
}
