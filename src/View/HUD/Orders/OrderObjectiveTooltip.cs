/*
 * Tooltip for a single order objective, filled from an OrderLogic. It shows the logic's name,
 * description and icon, plus a storage counter when the logic reports a stored amount. Show fills
 * every part before starting the base show animation, and the delay before showing comes from the
 * tooltips config.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MB;
using Rendania.Model;
 using Rendania.Model.Orders;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.Model.State;
 using Rendania.View.Popups;

namespace Rendania.View.HUD.Orders
{
    public class OrderObjectiveTooltip : Tooltip
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text descText;
        [SerializeField] TextSizer descResizer;
        [SerializeField] Image icon;
        [SerializeField] GameObject storageParent;
        [SerializeField] TMP_Text storageCoutner;

        /// <summary>
        /// Kept so SetUpStoredAmount can read the logic passed to Show.
        /// </summary>
        OrderLogic model;

        public void Show(RectTransform target, OrderLogic model, TooltipSettings tooltipSettings = null)
        {
            this.model = model;
            // Texts are set before AnimateShow so the tooltip is sized and shown with current
            // content.
            SetUpTexts(model.DisplayName, model.Description);
            SetUpIcon(model.Icon);
            SetUpStoredAmount();

            AnimateShow(target, tooltipSettings);
        }

        void SetUpTexts(string name, string desc)
        {
            nameText.text = name;
            descText.text = desc;
        }

        void SetUpIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        protected override float GetShowDelay()
        {
            // Uses the same configured delay as model tooltips.
            return Settings.tooltipsConfig.modelTooltipDelay;
        }

        void SetUpStoredAmount()
        {
            // The counter is hidden when the logic has no stored amount or no GameController
            // exists, for example outside a running game.
            if (!model.HasStoredAmount || GameController == null)
            {
                storageParent.SetActive(false);
                return;
            }

            storageCoutner.text = model.GetStoredAmount.ToString();
            storageParent.SetActive(true);
        }

        /// <summary>
        /// Runs the base tooltip's setup first, then fills this tooltip's references from fixed
        /// child paths.
        /// </summary>
        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent("Name", out nameText);
            this.EnsureComponent("Desc", out descText);
            // The resizer is expected on the same Desc child as the description text.
            this.EnsureComponent("Desc", out descResizer);
            this.EnsureComponent("IconParent/Icon", out icon);
            EnsureComponent(storageParent, out storageParent, "StorageCounter");
            this.EnsureComponent("StorageCounter/Counter", out storageCoutner);
        }
    }
}
