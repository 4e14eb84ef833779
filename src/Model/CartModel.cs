/*
 * Cart asset created from the editor menu: it holds presentation texts and an icon, the Cart
 * prefab and type, and default capacity 5 and speed 1.
 */
using Rendania.Characters.Carts;
using UnityEngine;

namespace Rendania.Model
{
  [CreateAssetMenu(menuName = "Rendania/Actors/Cart")]
  public class CartModel : SO
  {
    [Header("Presentation")]
    [AllowedNull] public Sprite icon;
    public LocaText displayName;
    public LocaText description;

    [Header("Prefabs")]
    public Cart prefab;

    [Header("Stats")]
    public CartType type;
    public int baseCapacity = 5;
    public float baseSpeed = 1f;
  }
}
