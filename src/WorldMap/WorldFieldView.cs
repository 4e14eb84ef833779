/*
 * View component for one world-map field: a name label, base and extra meta currency slots, border
 * segments, a highlight particle effect, an optional biome VFX and a grid overlay. Start defers
 * event subscriptions until the map is ready and gives each instance a sorting order from a static
 * counter shared by all views. Field clicks fade the name out and closing the preview fades it
 * back in, while the grid follows a client preference. ResetView clears the name, currencies and
 * VFX so the view can be set up again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Rendania.WorldMap
{
  public class WorldFieldView : WorldMB
  {
    [HeaderAttribute("Name Fade Anim")]
    [SerializeField] private Ease nameFadeEase = Ease.InOutSine;

    [SerializeField] private Color                               activeHighlightColor;
    [SerializeField] private Color                               inactiveHighlightColor;
    [SerializeField] private TMPro.TMP_Text                      nameText;
    [SerializeField] private SpriteRenderer                      nameBG;
    [SerializeField] private ParticleSystem                      highlight;
    [SerializeField] private ParticleSystem                      highlightSparkles;
    [SerializeField] private GameObject                          grid;
    [SerializeField] private WorldFieldBoundary[]                borders;
    [SerializeField] private WorldMapCurrencySlot                baseCurrency;
    [SerializeField] private SortingGroup                        sortingGroup;
    [SerializeField] private List<WorldMapCurrencySlot>          extraCurrencies;
    [SerializeField] private float                               nameFadeDelay;
    [SerializeField] private float                               nameFadeDuration;
    private                  GameObject                          currentVFX;
    /// <summary>
    /// The counter starts at short.MinValue and is static, so every view instance increments the
    /// same value.
    /// </summary>
    private const            int SORTING_GROUP_ORDER_FLOOR   = short.MinValue;
    private static           int sortingGroupIndex = SORTING_GROUP_ORDER_FLOOR;

    private void Start()
    {
      CallWhenMapReady(PrepareForEvents);
      SetUpSortingGroup();
    }

    private void PrepareForEvents()
    {
      PrepareForFieldClicked();
      PrepareForFieldClosed();
      PrepareForGridOptions();
    }

    private void PrepareForFieldClicked()
    {
      // AddTo(this) ties each subscription to this component's GameObject, so it is disposed when
      // that object is destroyed.
      WorldBlackboardService.OnPlayableFieldClicked
                            .WhenActive(nameText)
                            .Subscribe(_ => OnPlayableFieldClicked())
                            .AddTo(this);
    }

    private void PrepareForFieldClosed()
    {
      WorldBlackboardService.OnFieldPreviewClosed
                            .WhenActive(nameText)
                            .Subscribe(_ => OnFieldPreviewClosed())
                            .AddTo(this);
    }

    private void PrepareForGridOptions() => MB.ClientPrefsService.WorldMapGrid
                                                .Subscribe(SetGrid)
                                                .AddTo(this);

    private void OnPlayableFieldClicked()
    {
      // Both label parts fade to transparent with the same delay, duration and ease so they vanish
      // together; OnFieldPreviewClosed reverses this to full opacity.
      nameBG.DOFade(0, nameFadeDuration)
            .SetDelay(nameFadeDelay)
            .SetEase(nameFadeEase);
      nameText.DOFade(0, nameFadeDuration)
              .SetDelay(nameFadeDelay)
              .SetEase(nameFadeEase);
    }

    private void OnFieldPreviewClosed()
    {
      nameBG.DOFade(1, nameFadeDuration)
            .SetDelay(nameFadeDelay)
            .SetEase(nameFadeEase);
      nameText.DOFade(1, nameFadeDuration)
              .SetDelay(nameFadeDelay)
              .SetEase(nameFadeEase);
    }

    public void ShowBorderInDirection(Vector3Int direction, Color color)
    {
      GetBorderForDirection(direction).SetUp(color);
    }

    private WorldFieldBoundary GetBorderForDirection(Vector3Int direction)
    {
      // The borders must be ordered like Constants.CubicDirections, because a direction's index
      // there selects its border; a direction missing from that array gives index -1, and the
      // array access throws.
      return borders[Array.IndexOf(Constants.CubicDirections, direction)];
    }

    public void ResetBorders()
    {
      foreach (var border in borders)
      {
        border.Hide();
      }
    }

    public void SetName(string name)
    {
      nameText.text = name;
      // A null name hides the label, which ResetView relies on.
      nameText.SetActive(name != null);
    }

    public void ShowBaseCurrency(MetaCurrency rawCurrency, Vector3Int cubicPos, bool isActive)
    {
      // No slot is shown for a missing currency or at the capital's position; otherwise the raw
      // amount is first adjusted by the meta perks service.
      if (rawCurrency.IsNone()
          || WorldMapService.IsCapital(cubicPos))
      {
        baseCurrency.Hide();
        return;
      }

      var currency = MB.MetaPerksService.GetMetaCurrencyGain(rawCurrency);
      baseCurrency.SetUp(currency, isActive);
    }

    public void HideBaseCurrency() => baseCurrency.SetActive(false);

    public void HideExtraCurrency() => this.HideRest(extraCurrencies, 0);

    public void Highlight(bool active)
    {
      var main = highlight.main;
      // startColor only affects particles emitted later, so Clear removes particles still alive in
      // the previous color before Play restarts the effect.
      main.startColor = active
                          ? activeHighlightColor
                          : inactiveHighlightColor;
      highlightSparkles.SetActive(active);
      highlight.SetActive(true);
      highlight.Clear();
      highlight.Play();
    }

    public void Unhighlight()
    {
      highlight.SetActive(false);
    }

    public void ShowBiome(GameObject vfxPrefab)
    {
      if (vfxPrefab == null)
        return;

      // The instance is parented to this view and kept in currentVFX so that ClearCurrentVFX can
      // destroy it later.
      currentVFX = Instantiate(vfxPrefab, transform);
    }

    public void ShowExtraCurrency(MetaCurrencyRef[] rawCurrencies, bool isActive)
    {
      int index = 0;
      foreach (var rawCurrency in rawCurrencies)
      {
        // Slots are reused or created by index; HideRest then receives the number of slots used,
        // the same helper HideExtraCurrency calls with 0.
        this.GetOrCreate(extraCurrencies, index++).SetUp(rawCurrency.ToCurrency(), isActive);
      }

      this.HideRest(extraCurrencies, index);
    }

    public void ResetView()
    {
      SetName(null);
      HideBaseCurrency();
      HideExtraCurrency();
      ClearCurrentVFX();
    }

    private void ClearCurrentVFX()
    {
      if (currentVFX == null)
        return;

      Destroy(currentVFX);
    }

    private void SetGrid(bool isOn) => grid.SetActive(isOn);

    private void SetUpSortingGroup()
    {
      // Pre-incrementing and Mod with m = -32768 keep the order between -32767 and 0: the first
      // view gets -32767, each later one gets one higher, and after 0 the next result wraps back
      // to -32767. Later-started views therefore sort above earlier ones until the wrap.
      sortingGroup.sortingOrder = Mod(++sortingGroupIndex, SORTING_GROUP_ORDER_FLOOR);
    }

    /// <summary>
    /// The result takes the sign of m; with the negative m used here it is never positive.
    /// </summary>
    private int Mod(int x, int m) => (x % m + m) % m;

  private void EditorSetUp()
  {
    // Each call passes the current reference, an out target and a child path under this object.
    // Afterwards the currency slots start hidden until SetUp shows them.
    this.EnsureComponent(nameText, out nameText, "Name");
    this.EnsureComponent(nameBG, out nameBG, "Name/BG");
    EnsureComponent(grid, out grid, "Grid");
    this.EnsureComponent(baseCurrency, out baseCurrency, "BaseCurrencySlot");
    this.EnsureComponent(highlight, out highlight, "Highlight");
    this.EnsureComponent(highlightSparkles, out highlightSparkles, "Highlight/Sparkles");
    this.EnsureComponent(sortingGroup, out sortingGroup, "MeshParent");
    this.EnsureArray(borders, out borders, "Borders");
    this.EnsureArray(extraCurrencies, out extraCurrencies, "ExtraCurrencies");

    baseCurrency.SetActive(false);
    foreach (var currency in extraCurrencies)
    {
      currency.SetActive(false);
    }
  }
  }
}
