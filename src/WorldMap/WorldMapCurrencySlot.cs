/*
 * Displays one meta currency on the world map. SetUp looks up the icon by the currency's name in
 * the settings, writes the amount, tints both text and icon with the active or inactive color and
 * shows the slot. Hide deactivates it.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap
{
  public class WorldMapCurrencySlot : WorldMB
  {
    [SerializeField] private Color              activeColor;
    [SerializeField] private Color              inactiveColor;
    [SerializeField] private SpriteRenderer     spriteRenderer;
    [SerializeField] private TMP_Text           counter;

    public void SetUp(MetaCurrency currency, bool isActive)
    {
      spriteRenderer.sprite = MB.Settings.GetMetaCurrency(currency.name).worldMapIcon;
      counter.text = currency.amount.ToString();
      counter.color = isActive
                        ? activeColor
                        : inactiveColor;
      spriteRenderer.color = counter.color;

      SetActive(true);
    }

    public void Hide() => SetActive(false);

  private void EditorSetUp()
  {
    this.EnsureComponent(spriteRenderer, out spriteRenderer, "Icon");
    this.EnsureComponent(counter, out counter, "Counter");
  }
  }
}
