using Rendania.Model.State;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Hostility
{
    /// <summary>
    /// One hostility source in the hostility tooltip: its label from the biome config, how much of
    /// it there is and the points it adds. SetUp also activates the slot.
    /// </summary>
    public class HostilitySourceSlot : GameMB
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text amountText;
        [SerializeField] TMP_Text pointsText;

        public void SetUp(HostilitySource source, HostilitySourceState state)
        {
            nameText.text = Biome.hostility.GetLabelFor(source).Text;
            amountText.text = state.sourceAmount.ToString();
            pointsText.text = state.points.ToString();
            SetActive(true);
        }
    }
}
