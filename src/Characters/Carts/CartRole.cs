/*
 * Shared base for cart roles. A cart is ready for a new task exactly when its role reports idle.
 * Carried goods are shown or hidden through the cart's cargo object, and capacity comes from the
 * effects service but never drops below one.
 */
using Rendania.Model;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Characters.Carts {
  public abstract class CartRole : ActorRole {
    protected Cart cart;

    protected CartRole() { }

    public CartRole( Cart cart ) : base( cart ) {
      this.cart = cart;
    }

    public bool IsReadyForTask() => IsIdle();

    public abstract string GetStateDescription();

    protected override void DisposeCarriedItem() {
      cart.HideCarriedGood();
    }

    protected override void ShowCarring( Good good ) {
      cart.ShowCarriedGood();
    }

    protected override int GetMaxCapacity() {
      // Example: a cart capacity effect of 0 still yields a capacity of 1.
      return Mathf.Max( 1, EffectsService.GetCartCapacity( cart ) );
    }

    public override string ToString() {
      return $"[{Id}] {base.GetType().Name}";
    }
  }
}
