/*
 * Builds the tooltip for a conditional seasonal effect. The abstract base fills the parts every
 * variant shares: icon and frame, status line, season and hostility texts, name, description and
 * label. It then calls hooks that subclasses implement for the frame color, the perk card, extra
 * content and the hostility value, and animates the tooltip in. The concrete tooltip colors the
 * frame by active state and fills the perk card with villager counts. It also builds one category
 * slot per condition, passing only the races that have a need in that category, and resizes the
 * layout to the number of slots.
 */
using Rendania.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.SeasonConditions
{
  public abstract class BaseSeasonConditionalEffectTooltip : Tooltip
  {
    [SerializeField] Image icon;
    [SerializeField] Image frame;
    [SerializeField] Image seasonIcon;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text labelText;
    [SerializeField] TMP_Text seasonText;
    [SerializeField] TMP_Text hostilityText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text statusText;
    [SerializeField] protected NeedPerkSlot perkSlot;

    protected ConditionalSeasonalEffectModel model;

    protected abstract Color GetFrameColor();
    protected abstract void SetUpPerkSlot();
    protected abstract void OnSetUp();
    protected abstract int GetMinHostility();

    /// <summary>
    /// model must be assigned first because every step reads it. The subclass hook OnSetUp runs
    /// after the shared parts, and AnimateShow comes last.
    /// </summary>
    public void Show(RectTransform target, ConditionalSeasonalEffectModel model, TooltipSettings settings = null)
    {
      this.model = model;
      SetUpIcon();
      SetUpStatusText();
      SetUpSeasonText();
      SetUpSeasonIcon();
      SetUpStaticTexts();
      SetUpPerkSlot();
      OnSetUp();
      AnimateShow(target, settings);
    }

    private void SetUpStatusText()
    {
      // The model's status key is filled with the condition list built by GetStatusSufix.
      statusText.text = GetText(model.statusText.key, GetStatusSufix());
    }

    private void SetUpSeasonText()
    {
      seasonText.text = GetText("WorldUI_SeasonConditionalEffectTooltip_Season", model.season.Localize());
      hostilityText.text = GetText("WorldUI_SeasonConditionalEffectTooltip_Hostility", GetMinHostility());
    }

    private void SetUpSeasonIcon()
    {
      seasonIcon.sprite = Prefabs.GetIconFor(model.season);
    }

    private void SetUpIcon()
    {
      icon.sprite = model.icon;
      frame.color = GetFrameColor();
    }

    private void SetUpStaticTexts()
    {
      nameText.SetText(model.displayName);
      descText.SetText(model.description);
      labelText.SetText(Settings.conditionalSeasonEffectsLabel.ToString());
    }

    /// <summary>
    /// Each condition adds " NAME xN;" with the category name in upper case. The final character,
    /// the last semicolon, is then removed: two conditions A x2 and B x1 give " A x2; B x1".
    /// </summary>
    private string GetStatusSufix()
    {
      StringBuilder sb = new StringBuilder();
      foreach (var condition in model.conditions)
        sb.Append($" {condition.category.displayName.Text.ToUpper()} x{condition.amount};");
      sb.Remove(sb.Length - 1, 1);
      return sb.ToString();
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent(icon, out icon, "Content/Header/Icon");
      this.EnsureComponent(frame, out frame, "Content/Header/Icon/Frame");
      this.EnsureComponent(nameText, out nameText, "Content/Header/Name");
      this.EnsureComponent(descText, out descText, "Content/Header/Desc");
      this.EnsureComponent(labelText, out labelText, "Content/Header/Label");
      this.EnsureComponent(seasonText, out seasonText, "Content/Condition/SeasonText");
      this.EnsureComponent(hostilityText, out hostilityText, "Content/Condition/HostilityText");
      this.EnsureComponent(seasonIcon, out seasonIcon, "Content/Condition/SeasonIcon");
      this.EnsureComponent(perkSlot, out perkSlot, "Content/Effect");
      this.EnsureComponent(statusText, out statusText, "Content/Needs/StatusText");
    }
  }

  public class SeasonConditionalEffectTooltip : BaseSeasonConditionalEffectTooltip
  {
    [Header("Settings")]
    [SerializeField] Color defaultSeasonColor = new Color(.8f, .72f, .55f, 1);
    [SerializeField] SimpleVerticalResizer resizer;
    [SerializeField] List<NeedCategoryConditionSlot> categoriesSlots;

    protected override void OnSetUp()
    {
      SetUpCategoriesSlots();
    }

    /// <summary>
    /// An inactive effect uses defaultSeasonColor whatever its sign. An active one uses light red
    /// or light green.
    /// </summary>
    protected override Color GetFrameColor()
    {
      if (!IsEffectActive()) return defaultSeasonColor;
      return GetActiveColor();
    }

    protected override void SetUpPerkSlot()
    {
      // current counts villagers of the model's races for which IsAffectedBy(model) holds. max is
      // every villager of those races.
      perkSlot.SetUp(model, CountAffectedVillagers(), CountMaxAffectedVillagers(), IsEffectActive());
    }

    private void SetUpCategoriesSlots()
    {
      // i ends equal to the number of conditions and drives both the resizer and HideRest. With
      // two conditions, slots 0 and 1 are filled, the rest are hidden, and Resize receives 2.
      int i = 0;
      foreach (var condition in model.conditions)
        this.GetOrCreate(categoriesSlots, i++).SetUp(GetAffectedRacesBy(condition), condition);
      resizer.Resize(i);
      this.HideRest(categoriesSlots, i);
    }

    private bool IsEffectActive()
    {
      // The same active rule the HUD slot uses: the effect is reached and the current season
      // matches the model's season.
      return IsReached() && model.season == CalendarService.Season;
    }

    private RaceModel[] GetAffectedRacesBy(NeedCategoryCondition condition)
    {
      // Races without a need in the condition's category are left out, so that slot's shares are
      // taken only over the races that can meet it.
      return model.races
        .Where(r => r.HaveNeedFromCategory(condition.category))
        .ToArray();
    }

    private IEnumerable<RaceModel> GetAffectedRaces()
    {
      return model.races;
    }

    private int CountAffectedVillagers()
    {
      return VillagersService.Villagers.Values
        .Count(v => model.races.Contains(v.raceModel) && v.IsAffectedBy(model));
    }

    private int CountMaxAffectedVillagers()
    {
      // Unlike the per-condition slots, this total covers all of the model's races with no
      // category filter.
      return GetAffectedRaces().Sum(r => VillagersService.GetRaceAmount(r.Name));
    }

    private Color GetActiveColor()
    {
      if (!model.isPositive) return Colors.LightRed;
      return Colors.LightGreen;
    }

    private bool IsReached()
    {
      return SeasonEffectsService.IsReached(model);
    }

    protected override int GetMinHostility()
    {
      return SeasonEffectsService.GetMinHostility(model);
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent(resizer, out resizer);
      this.EnsureArray(categoriesSlots, out categoriesSlots);
    }
  }
}
