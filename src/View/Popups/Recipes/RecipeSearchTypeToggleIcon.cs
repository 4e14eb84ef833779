/*
 * Animates a search-type toggle icon between on and off. Scale and color tween with the same
 * delay, duration and ease, so both changes run together.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes {
  public class RecipeSearchTypeToggleIcon : GameMB {
    [SerializeField] Image icon;
    [SerializeField] Color iconOnColor;
    [SerializeField] Color iconOffColor;

    [Header("Settings")]
    [SerializeField] float delay = 0.25f;
    [SerializeField] float duration = 0.25f;
    [SerializeField] float onScale = 1.3f;
    [SerializeField] float offScale = 1f;
    [SerializeField] Ease ease = Ease.InOutSine;

    public void Set(bool isOn) {
      transform
        .DOScale(isOn ? onScale : offScale, duration)
        .SetDelay(delay)
        .SetEase(ease);

      icon
        .DOColor(isOn ? iconOnColor : iconOffColor, duration)
        .SetDelay(delay)
        .SetEase(ease);
    }

    void EditorSetUp() {
      this.EnsureComponent(icon, out icon, "Icon");
    }
  }
}
