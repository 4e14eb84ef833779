/*
 * Shows one race's wide portrait and a count, and activates itself when filled.
 */
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
  /// <summary>
  /// Filled by NewcomersGroupSlot, once for each race in a group.
  /// </summary>
  public class NewcomerSlot : GameMB
  {

    [SerializeField] Image icon;
    [SerializeField] TMP_Text counter;

    public void SetUp(RaceModel race, int amount)
    {
      icon.sprite = race.widePortrait;
      counter.text = amount.ToString();

      SetActive(true);
    }

    void EditorSetUp()
    {
      this.EnsureComponent(icon, out icon, "Icon", 0);
      this.EnsureComponent(counter, out counter, "Counter", 0);
    }
  }
}
