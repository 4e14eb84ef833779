/*
 * Shows one goods category button in the recipes popup, or the catch-all entry when the category
 * is null. SetUp stores the category and a click callback, and a click passes the slot itself to
 * that callback. The owner reads the category back through GetCategory and marks the current
 * choice with Pick and Unpick.
 */
using System;
using Rendania.Model;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes {
  public class RecipesCategorySlot : GameMB {
    [SerializeField] Image icon;
    [SerializeField] Button button;
    [SerializeField] UIHighlight highlight;
    [SerializeField] SimpleTooltipRemoteTrigger trigger;

    [Header("Manual Refs")]
    [SerializeField] Sprite allSprite;

    GoodCategoryModel category;
    Action<RecipesCategorySlot> callback;

    void Start() {
      button.AddCallback(OnClick);
      trigger.SetUp(GetTooltipDesc);
    }

    public void SetUp(GoodCategoryModel category, Action<RecipesCategorySlot> callback) {
      this.category = category;
      this.callback = callback;

      SetUpIcon();

      SetActive(true);
    }

    void SetUpIcon() {
      // A null category uses the manually assigned all sprite.
      icon.sprite = category != null ? category.icon : allSprite;
    }

    public void Pick() {
      highlight.Highlight();
    }

    public void Unpick() {
      highlight.Unhighlight();
    }

    void OnClick() {
      callback(this);
    }

    public GoodCategoryModel GetCategory() {
      return category;
    }

    /// <summary>
    /// The tooltip is built each time it is requested. A null category gives the localized all
    /// label.
    /// </summary>
    string GetTooltipDesc() {
      if (category == null) {
        return GetText("GameUI_RecipesPopup_Categories_All");
      }

      return category.displayName.Text;
    }

    void EditorSetUp() {
      this.EnsureComponent(trigger, out trigger);
      this.EnsureComponent(button, out button);
      this.EnsureComponent(highlight, out highlight);
      this.EnsureComponent(icon, out icon, "Icon");
    }
  }
}
