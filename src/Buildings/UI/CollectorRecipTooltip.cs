/*
 * Tooltip for one collector recipe. Show stores the collector and recipe, fills in the name and
 * simple description of the good the collector produces for that recipe, aligns the tooltip
 * horizontally with the target, and activates it. Hide closes it only for the recipe currently
 * shown, so a hide sent for another recipe leaves it open.
 */
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class CollectorRecipTooltip: GameMB
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text descText;

        [SerializeField] GoodSlot[] ingredientsSlots;

        Collector collector;
        CollectorRecipeModel recip;


        public void Show(Transform target, Collector collector, CollectorRecipeModel recip)
        {
            this.collector = collector;
            this.recip = recip;

            SetUpGood();
            SetUpPosition(target.position);
            SetActive(true);
        }


        void SetUpPosition(Vector3 target)
        {
            // Only x follows the target; the tooltip keeps its own y and z.
            transform.position = new Vector3(target.x, transform.position.y, transform.position.z);
        }


        public void Hide(CollectorRecipeModel model)
        {
            // Ignores a hide for any recipe other than the one currently shown.
            if (recip != model)
            {
                return;
            }

            SetActive(false);
        }


        void SetUpGood()
        {
            // The good is looked up in settings from what the collector produces for this recipe.
            SetUpTexts(MB.Settings.GetGood(collector.GetProductionFor(recip)));
        }


        void SetUpTexts(GoodModel goodModel)
        {
            nameText.text = goodModel.displayName.Text;
            descText.text = goodModel.SimpleDescription;
        }


        void EditorSetUp()
        {
            this.EnsureComponent(nameText, out nameText, "Name");
            this.EnsureComponent(descText, out descText, "Desc");
            this.EnsureArray(ingredientsSlots, out ingredientsSlots);

            // The tooltip starts hidden until Show is called.
            SetActive(false);
        }
    }
}
