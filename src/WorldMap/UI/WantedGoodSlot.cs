/*
 * Shows one good's icon in the city tooltip's wanted-goods list and re-activates the slot, since
 * unused slots get hidden.
 */
using Rendania.Model;
using Rendania.View;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class WantedGoodSlot : MB, ISlot
    {
        [SerializeField] private Image icon;

        public void SetUp(GoodModel good)
        {
            icon.sprite = good.icon;
            SetActive(true);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Icon");
        }
    }
}
