/*
 * Draws one bar of a condition slot. It fills the image to the given progress and colors it by the
 * bar's index. It places the counter label at that same fraction of its parent's width, showing
 * the bar's one-based number.
 */
using Rendania.Model;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.SeasonConditions
{
  public class NeedEffectSlotBar : GameMB
  {
    [SerializeField] Image bar;
    [SerializeField] TMP_Text counter;

    public void SetUp(float progress, int index, Color[] colors)
    {
      SetUpText(progress, index);
      SetUpBar(progress, index, colors);
      SetActive(true);
    }

    private void SetUpText(float progress, int index)
    {
      counter.text = GetTextFor(progress, index);
      counter.rectTransform.SetNormalizedXPosition(counter.transform.parent.GetRectTransform(), progress);
    }

    private void SetUpBar(float progress, int index, Color[] colors)
    {
      bar.color = GetColor(colors, index);
      bar.fillAmount = progress;
    }

    private string GetTextFor(float progress, int index)
    {
      // Bars filled to 0.1 or less show no number.
      if (progress <= 0.1f) return "";
      // Index 2 shows 3, written as a Roman numeral when TextsService.ShouldUseRoman says so.
      return (index + 1).ToRoman(TextsService.ShouldUseRoman());
    }

    private Color GetColor(Color[] colors, int index)
    {
      // When an index is past the end of the color list, an error is logged and the last color is
      // reused.
      if (index >= colors.Length)
      {
        Log.Error("Not enough colors are set for effects bars!");
        return colors.Last();
      }
      return colors[index];
    }

    private void EditorSetUp()
    {
      this.EnsureComponent(bar, out bar, "Fill");
      this.EnsureComponent(counter, out counter, "Counter");
    }
  }
}
