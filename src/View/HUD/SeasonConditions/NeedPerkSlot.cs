/*
 * Fills a card for the villager effect of a conditional seasonal effect, using the icon, name and
 * description from model.villagerEffect. An optional counter shows current against max through a
 * localized text. Its color is gray when the effect is inactive, light red for a negative effect
 * and light green for a positive one. The caller supplies both counts and the active state.
 */
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Rendania.View.HUD.SeasonConditions
{
  public class NeedPerkSlot : MB
  {
    [SerializeField] Image icon;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text affectedText;

    /// <summary>
    /// current and max are only formatted here. The tooltip passes the number of affected villagers
    /// and the total villagers of the effect's races.
    /// </summary>
    public void SetUp(ConditionalSeasonalEffectModel model, int current, int max, bool isEffectActive)
    {
      SetUpIcon(model);
      SetUpName(model);
      SetUpDesc(model);
      SetUpAffectedText(current, max, model.isPositive, isEffectActive);
    }

    private void SetUpIcon(ConditionalSeasonalEffectModel model)
    {
      icon.sprite = model.villagerEffect.Icon;
    }

    private void SetUpName(ConditionalSeasonalEffectModel model)
    {
      nameText.text = model.villagerEffect.displayName.Text;
    }

    private void SetUpDesc(ConditionalSeasonalEffectModel model)
    {
      descText.text = model.villagerEffect.Description;
    }

    private void SetUpAffectedText(int current, int max, bool isPositive, bool isEffectActive)
    {
      // affectedText is optional. Without it the card shows only the icon, name and description,
      // and the counts are ignored.
      if (affectedText == null) return;

      affectedText.text = GetAffectedText(current, max);
      affectedText.color = GetAffectedTextColor(isPositive, isEffectActive);
    }

    private string GetAffectedText(int current, int max)
    {
      // The localized key receives current and max as its two arguments, for example 3 and 12.
      return GetText("WorldUI_SeasonConditionalEffectTooltip_AffectedCounter", current, max);
    }

    private Color GetAffectedTextColor(bool isPositive, bool isAffected)
    {
      // isEffectActive arrives in this parameter. An inactive effect is gray whatever its sign.
      if (!isAffected) return UnityEngine.Color.gray;
      if (!isPositive) return Colors.LightRed;
      return Colors.LightGreen;
    }

    private void EditorSetUp()
    {
      this.EnsureComponent(icon, out icon, "IconParent/Icon");
      this.EnsureComponent(nameText, out nameText, "Name");
      this.EnsureComponent(descText, out descText, "Desc");
      this.EnsureComponent(affectedText, out affectedText, "AffectedText");
    }
  }
}
