/*
 * Shows one recipe grade badge with its icon and recipe count.
 */
using Rendania.Buildings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes {
  public class RecipesGradeSlot : GameMB {
    [SerializeField] Image icon;
    [SerializeField] TMP_Text counter;

    [Header("Manual Settings")]
    [SerializeField] Color defaultColor;
    [SerializeField] Color noRecipesColor;

    public void SetUp(RecipeGradeModel grade, int amount) {
      SetUpIcon(grade, amount);
      SetUpAmount(amount);

      SetActive(true);
    }

    void SetUpIcon(RecipeGradeModel grade, int amount) {
      // Only a positive amount counts as having recipes: zero or less tints the icon with
      // noRecipesColor.
      icon.color = amount > 0 ? defaultColor : noRecipesColor;
      icon.sprite = grade.icon;
    }

    void SetUpAmount(int amount) {
      counter.text = amount.ToString();
    }

    void EditorSetUp() {
      this.EnsureComponent(icon, out icon, "Icon");
      this.EnsureComponent(counter, out counter, "Counter");
    }
  }
}
