/*
 * Forwards clicks on the assigned button to the wishlist call of PlatformService, adding the
 * listener at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI.Platforms {
  public class WishlistButton : MB{

    [SerializeField] Button button;

    void Wishlist() {
      PlatformService.Wishlist();
    }

    void Start() {
      button.onClick.AddListener(Wishlist);
    }

  }
}
