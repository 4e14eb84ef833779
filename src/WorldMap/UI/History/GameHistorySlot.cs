/*
 * Fills one game history row from a saved game state: texts, races, cornerstones, modifiers,
 * buildings, seasonal effects, the win or loss icon and the biome icon. SetUp stores the state,
 * and then each section reads from it. The biome tooltip is registered once in Start and reads the
 * stored state only when it is shown. Cornerstones, modifiers and buildings are capped at the
 * slots that already exist, and a limit slot appears when entries were left out; races and
 * seasonal effects can create more slots.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Menu.Pick;
using Rendania.View.UI;
using Rendania.WorldMap.UI.CustomGames;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.History
{
  public class GameHistorySlot : MB
  {
    [SerializeField] private TMP_Text cityName;
    [SerializeField] private TMP_Text gameType;
    [SerializeField] private TMP_Text difficulty;
    [SerializeField] private TMP_Text gameTime;
    [SerializeField] private TMP_Text years;
    [SerializeField] private TMP_Text level;
    [SerializeField] private TMP_Text upgrades;
    [SerializeField] private Image resultIcon;
    [SerializeField] private Image biomeIcon;
    [SerializeField] private SimpleTooltipRemoteTrigger biomeTooltipTrigger;
    [SerializeField] private GameObject cornerstonesLimitSlot;
    [SerializeField] private GameObject modifiersLimitSlot;
    [SerializeField] private GameObject buildingsLimitSlot;
    [SerializeField] private List<RaceSlot> raceSlots;
    [SerializeField] private List<EffectSlot> cornerstones;
    [SerializeField] private List<EffectSlot> modifiers;
    [SerializeField] private List<StaticBuildingSlot> buildings;
    [SerializeField] private List<StaticSeasonalEffectsSlot> seasonalEffects;

    [Header("Manual Refs")]
    [SerializeField] private Sprite missingBiomeIcon;
    [SerializeField] private Sprite wonIcon;
    [SerializeField] private Sprite lostIcon;

    private GameHistoryState state;

    private void Start()
    {
      StartTriggers();
    }

    private void StartTriggers()
    {
      // The description comes through a callback, so it reflects the state from the latest SetUp
      // rather than the state at Start.
      biomeTooltipTrigger.SetUp(GetBiomeTooltipDesc);
    }

    public void SetUp(GameHistoryState state)
    {
      this.state = state;
      SetUpTexts();
      SetUpRaces();
      SetUpCornerstones();
      SetUpModifiers();
      SetUpBuilidngs();
      SetUpSeasonalEffects();
      SetUpResult();
      SetUpBiome();
      Activate();
    }

    private void SetUpTexts()
    {
      cityName.text = GetCityName();
      gameType.text = GetText(state.gameTypeKey);
      difficulty.text = MB.Settings.GetDifficulty(state.difficulty).GetRawDisplayName();
      gameTime.text = MB.RichTextService.GetMinSecTimer(state.gameTime);
      // Whether the year is shown in Roman numerals depends on the text service setting.
      years.text = GetText("MenuUI_GamesHistory_Year",
        state.years.ToRoman(MB.TextsService.ShouldUseRoman()));
      level.text = state.level.ToString();
      upgrades.text = state.upgrades.ToString();
    }

    private string GetCityName()
    {
      // An empty name gets a placeholder text. A static name is used as a text key and localized;
      // any other name is shown exactly as stored.
      if (state.name.IsNone())
        return GetText("MenuUI_GamesHistory_MissingTownName");

      if (!state.hasStaticName)
        return state.name;

      return GetText(state.name);
    }

    private void SetUpRaces()
    {
      int i = 0;
      foreach (var race in state.races)
      {
        this
          .GetOrCreate(raceSlots, i++)
          .SetUp(MB.Settings.GetRace(race.Key), race.Value);
      }
      this.HideRest(raceSlots, i);
    }

    private void SetUpCornerstones()
    {
      int i = 0;
      foreach (var entry in state.cornerstones)
      {
        // Only slots that already exist are filled; once i reaches the slot count, the remaining
        // entries are skipped. For example, five cornerstones and three slots fill all three,
        // HideRest hides none, and the limit slot shows because 5 > 3.
        if (cornerstones.HasIndex(i))
        {
          cornerstones[i++]
            .SetUp(MB.Settings.GetEffect(entry));
        }
      }

      this.HideRest(cornerstones, i);
      cornerstonesLimitSlot.SetActive(state.cornerstones.Count > cornerstones.Count);
    }

    private void SetUpModifiers()
    {
      int i = 0;
      foreach (var modifier in state.modifiers)
      {
        if (modifiers.HasIndex(i))
        {
          modifiers[i++]
            .SetUp(MB.Settings.GetEffect(modifier));
        }
      }

      this.HideRest(modifiers, i);
      modifiersLimitSlot.SetActive(state.modifiers.Count > modifiers.Count);
    }

    private void SetUpBuilidngs()
    {
      int i = 0;
      foreach (var building in state.buildings)
      {
        // Because of the HasIndex guard, GetOrCreate never grows the list here, unlike the race
        // and seasonal effect lists.
        if (buildings.HasIndex(i))
        {
          this
            .GetOrCreate(buildings, i++)
            .SetUp(MB.Settings.GetBuilding(building));
        }
      }

      this.HideRest(buildings, i);
      buildingsLimitSlot.SetActive(state.buildings.Count > buildings.Count);
    }

    private void SetUpSeasonalEffects()
    {
      int i = 0;
      foreach (var entry in GetSeasonalEffects())
      {
        this
            .GetOrCreate(seasonalEffects, i++)
            .SetUp(entry);
      }

      this.HideRest(seasonalEffects, i);
    }

    /// <summary>
    /// Each stored id is resolved to its settings model, and only the model's name and type are
    /// passed on.
    /// </summary>
    private System.Collections.Generic.IEnumerable<SeasonalEffect> GetSeasonalEffects() =>
      state.seasonalEffects
        .Select(MB.Settings.GetSeasonalEffect)
        .Select(model => new SeasonalEffect(model.Name, model.Type));

    private void SetUpResult()
    {
      resultIcon.sprite = state.hasWon ? wonIcon : lostIcon;
    }

    private void SetUpBiome()
    {
      biomeIcon.sprite = IsValidBiome()
          ? MB.Settings.GetBiome(state.biome).icon
          : missingBiomeIcon;
    }

    private string GetBiomeTooltipDesc()
    {
      if (!IsValidBiome())
      {
        return GetText(Texts.Unkwnon);
      }

      return MB.Settings.GetBiome(state.biome).displayName.Text;
    }

    /// <summary>
    /// A biome counts as valid only when its id is set and settings know it; otherwise the fallback
    /// icon and the unknown text are used instead.
    /// </summary>
    private bool IsValidBiome() =>
      state.biome.IsNotNone() && MB.Settings.ContainsBiome(state.biome);

    private void EditorSetUp()
    {
      this.EnsureComponent(cityName, out cityName, "Content/Top/Name");
      this.EnsureComponent(gameType, out gameType, "Content/Top/Type");
      this.EnsureComponent(difficulty, out difficulty, "Content/Difficulty/Text");
      this.EnsureComponent(gameTime, out gameTime, "Content/GameTime/Text");
      this.EnsureComponent(years, out years, "Content/Years/Text");
      this.EnsureComponent(level, out level, "Content/Level/Text");
      this.EnsureComponent(upgrades, out upgrades, "Content/Upgrades/Text");
      this.EnsureComponent(resultIcon, out resultIcon, "Content/Result/Icon");
      this.EnsureComponent(biomeIcon, out biomeIcon, "Content/Biome/Icon");
      // The tooltip trigger is looked up on the same object as the biome icon.
      this.EnsureComponent(biomeTooltipTrigger, out biomeTooltipTrigger, "Content/Biome/Icon");
      EnsureComponent(buildingsLimitSlot, out buildingsLimitSlot, "Content/Buildings/LimitSlot");
      EnsureComponent(cornerstonesLimitSlot, out cornerstonesLimitSlot, "Content/Cornerstones/LimitSlot");
      EnsureComponent(modifiersLimitSlot, out modifiersLimitSlot, "Content/Modifiers/LimitSlot");
      this.EnsureArray(raceSlots, out raceSlots);
      this.EnsureArray(buildings, out buildings);
      this.EnsureArray(seasonalEffects, out seasonalEffects);
      this.EnsureArray(cornerstones, out cornerstones, "Content/Cornerstones");
      this.EnsureArray(modifiers, out modifiers, "Content/Modifiers");
    }
  }
}
