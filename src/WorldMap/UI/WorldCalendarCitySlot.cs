/*
 * One city marker on the world calendar, placed at an anchored position with a name and a won or
 * lost state. SetUp fills everything in before activating the slot.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.View;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI {

  public class WorldCalendarCitySlot : WorldMB {

    [SerializeField] TMP_Text nameText = default;
    [SerializeField] RectTransform rect = default;
    [SerializeField] GameObject wonContent = default;
    [SerializeField] GameObject lostContent = default;

    /// <summary>
    /// The slot is activated last, so it first appears with its content, position and name already
    /// set.
    /// </summary>
    public void SetUp(Vector2 anchoredPos, string name, bool hasWon) {
      SetUpContent(hasWon);
      SetUpPosition(anchoredPos);
      SetUpName(name);
      SetActive(true);
    }

    void SetUpName(string name) {
      nameText.text = name;
    }

    void SetUpPosition(Vector2 anchoredPos) {
      rect.anchoredPosition = anchoredPos;
    }

    /// <summary>
    /// Exactly one of the two content objects is active: the won content when hasWon is true,
    /// otherwise the lost content.
    /// </summary>
    void SetUpContent(bool hasWon) {
      wonContent.SetActive(hasWon);
      lostContent.SetActive(!hasWon);
    }

    void EditorSetUp() {
      this.EnsureComponent(rect, out rect);
      this.EnsureComponent(nameText, out nameText, "Name");
    }

  }

}
