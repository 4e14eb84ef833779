/*
 * Shows a town's name as a header row above its offers and then shows itself. A static name is
 * treated as a text key and passed through GetText; any other name is shown as it is.
 */
using Rendania.Model.State;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.TradeRoutes
{
    public class TradeTownHeaderSlot : GameMB
    {
        [SerializeField] TMP_Text header;

        public void SetUp(TradeTownState state)
        {
            SetUpName(state);
            SetAsLast();
            SetActive(true);
        }

        void SetUpName(TradeTownState state)
        {
            header.text = state.hasStaticName ? GetText(state.townName) : state.townName;
        }

        #region Editor

        void EditorSetUp()
        {
            this.EnsureComponent(header, out header, "Header");
        }

        #endregion
    }
}
