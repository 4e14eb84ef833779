/*
 * Tooltip for one rain catcher recipe. Show stores the building and recipe and writes the name and
 * simple description of the good the building produces for that recipe. It then lines the tooltip
 * up horizontally with the target and activates it. Hide closes the tooltip only when it is given
 * the recipe currently shown, so a hide from another recipe's slot leaves a newer tooltip open.
 */
using UnityEngine;
using TMPro;
using Rendania.View.HUD;

namespace Rendania.Buildings.UI
{
    public class RainCatcherRecipTooltip : GameMB
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text descText;
        [SerializeField] GoodSlot[] ingredientsSlots;

        RainCatcher rainCatcher;
        RainCatcherRecipeModel recip;

        public void Show(Transform target, RainCatcher rainCatcher, RainCatcherRecipeModel recip)
        {
            this.rainCatcher = rainCatcher;
            this.recip = recip;

            SetUpGood();
            SetUpPosition(target.position);
            SetActive(true);
        }

        void SetUpPosition(Vector3 target)
        {
            // Only x follows the target; y and z keep the tooltip's own placement.
            transform.position = new Vector3(
                target.x,
                transform.position.y,
                transform.position.z);
        }

        public void Hide(RainCatcherRecipeModel model)
        {
            if (recip != model)
                return;

            SetActive(false);
        }

        void SetUpGood()
        {
            SetUpTexts(MB.Settings.GetGood(rainCatcher.GetProductionFor(recip)));
        }

        void SetUpTexts(Rendania.Model.GoodModel goodModel)
        {
            nameText.text = goodModel.displayName.Text;
            descText.text = goodModel.SimpleDescription;
        }

        void EditorSetUp()
        {
            EnsureComponent(nameText, out nameText, "Name");
            EnsureComponent(descText, out descText, "Desc");
            EnsureArray(ingredientsSlots, out ingredientsSlots);
            SetActive(false);
        }
    }
}
