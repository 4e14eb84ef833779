/*
 * Positions and tints a bar that spans a row of season slots. SetUp stores the season, the two
 * slot counts and the layout settings, then applies the season's icon and color. It then passes
 * the widths of previousAmount and nextAmount slots to SetLeft and SetRight, and shows the object.
 */
using Rendania.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.SeasonConditions
{
  public class DurationBar : GameMB
  {
    [SerializeField] private RectTransform rect;
    [SerializeField] private Image icon;
    [SerializeField] private Image bar;

    private Season season;
    private int previousAmount;
    private int nextAmount;
    private DurationBarSettings settings;

    public void SetUp(Season season, int previousAmount, int nextAmount, DurationBarSettings settings)
    {
      this.season = season;
      this.previousAmount = previousAmount;
      this.nextAmount = nextAmount;
      this.settings = settings;
      SetUpIcon();
      SetUpColor();
      SetUpRect();
      SetActive(true);
    }

    private void SetUpIcon()
    {
      icon.sprite = Prefabs.GetIconFor(season);
    }

    private void SetUpColor()
    {
      bar.color = Prefabs.GetColorFor(season);
    }

    private void SetUpRect()
    {
      // A span is n slots plus the n-1 gaps between them plus a fixed offset. With the default
      // settings and previousAmount 2, that is 2*60 + 1*15 + 12 = 147.
      rect.SetLeft(previousAmount * settings.slotWidth + (previousAmount - 1) * settings.spacing + settings.offset);
      rect.SetRight(nextAmount * settings.slotWidth + (nextAmount - 1) * settings.spacing + settings.offset);
    }

    private void EditorSetUp()
    {
      this.EnsureComponent(rect, out rect);
      this.EnsureComponent(bar, out bar);
      this.EnsureComponent(icon, out icon, "Icon");
    }
  }

  /// <summary>
  /// Serializable so these layout numbers can be set on whichever component holds them. All three
  /// are used in the same units as the SetLeft and SetRight values.
  /// </summary>
  [Serializable]
  public class DurationBarSettings
  {
    public int offset = 12;
    public int spacing = 15;
    public int slotWidth = 60;
  }
}
