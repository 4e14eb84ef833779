/*
 * Draws the balance of a trade as one horizontal bar and records whether the trade may be
 * confirmed. UpdateValue gets a signed ratio from the trade service, shows either the positive or
 * the negative bar, and scales its width against maxWidth.
 */
using UnityEngine;
using System.Linq;
using Rendania.Model.Trade;

namespace Rendania.Buildings.UI.Trade
{
  public class TradeBar : GameMB
  {
    [SerializeField] RectTransform positiveBar;
    [SerializeField] RectTransform negativeBar;
    /// <summary>
    /// Width in UI units when the ratio's magnitude is 1.
    /// </summary>
    [SerializeField] float maxWidth = 150;

    float currentRatio;
    bool acceptable;

    public void UpdateValue(TradingOffer villageOffer, TradingOffer traderOffer)
    {
      CalculateCurrentRatio(villageOffer, traderOffer);
      UpdateBar();
    }

    void UpdateBar()
    {
      positiveBar.SetActive(currentRatio >= 0);
      negativeBar.SetActive(currentRatio < 0);
      // With maxWidth 150, a ratio of 0.5 gives a 75-wide positive bar, and -0.2 gives a 30-wide
      // negative bar. The other bar is hidden, so its negative width is never seen.
      positiveBar.sizeDelta = new Vector2(maxWidth * currentRatio, positiveBar.sizeDelta.y);
      negativeBar.sizeDelta = new Vector2(maxWidth * -currentRatio, negativeBar.sizeDelta.y);
    }

    public bool IsAccepted() => acceptable;

    void CalculateCurrentRatio(TradingOffer villageOffer, TradingOffer traderOffer)
    {
      currentRatio = TradeService.GetTradeRatio(villageOffer, traderOffer);
      // A trade is acceptable only if it isn't in the village's deficit and the trader gives at
      // least one good. An empty trader offer is never acceptable.
      acceptable = currentRatio >= 0 && traderOffer.goods.Values.Any(g => g.offeredAmount > 0);
    }


    void EditorSetUp()
    {
      EnsureComponent(positiveBar, out positiveBar, "PositiveBar");
      EnsureComponent(negativeBar, out negativeBar, "NegativeBar");
    }

  }
}
