/*
 * Fills a tooltip panel with an effect model's name, description, label, icon, frame color,
 * optional stored amount and optional footnote, then starts the base Tooltip's show animation.
 * Show stores the model in a field first, and every SetUp helper reads that shared field.
 * AnimateShow runs last, after all content is in place. The footnote comes from the caller if one
 * is given, otherwise from the model, and its parent object is hidden when neither yields one.
 * EditorSetUp binds the serialized references to named child objects and leaves the panel
 * inactive.
 */
using Rendania.Model;
using Rendania.View.HUD.Tooltips.ContentProviders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class EffectTooltip : Tooltip
    {
        [SerializeField]
        private TMP_Text nameText;
        [SerializeField]
        private TMP_Text descText;
        [SerializeField]
        private TMP_Text labelText;
        [SerializeField]
        private TMP_Text footnoteText;
        [SerializeField]
        private GameObject footnoteParent;
        [SerializeField]
        private Image frame;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private GameObject storageParent;
        /// <summary>
        /// Holds the stored amount text; it is written only when the storage row is shown.
        /// </summary>
        [SerializeField]
        private TMP_Text storageCoutner;
        private EffectModel model;
        public void Show(
            RectTransform target,
            TooltipSettings settings,
            EffectModel model,
            bool frameColorByPositive = false,
            string footnote = null
        )
        {
            // This must be assigned before the helpers below run, because they read this field and
            // take no model parameter.
            this.model = model;

            SetUpTexts();
            SetUpFrame(frameColorByPositive);
            SetUpIcon();
            SetUpStoredAmount();
            SetUpFootnote(GetFootnote(footnote));
            AnimateShow(target, settings);
        }

        private void SetUpTexts()
        {
            nameText.text = model.DisplayName;
            descText.text = model.Description;
            labelText.text = model.label.ToString();
        }

        private void SetUpFrame(bool frameColorByPositive)
        {
            frame.color = GetFrameColor(frameColorByPositive);
        }

        private void SetUpIcon()
        {
            icon.sprite = model.GetIcon();
        }

        protected override float GetShowDelay()
        {
            return MB.Settings.tooltipsConfig.rewardDelay;
        }

        private void SetUpFootnote(string footnote)
        {
            footnoteText.text = footnote;
            footnoteParent.SetActive(footnote.IsNotNone());
        }

        private void SetUpStoredAmount()
        {
            // The counter row is hidden when the model has no stored amount or when no
            // GameController exists. Otherwise it shows GetStoredAmount.
            if (!model.HasStoredAmount || GameMB.GameController == null)
            {
                storageParent.SetActive(false);
                return;
            }

            storageCoutner.text = model.GetStoredAmount.ToString();
            storageParent.SetActive(true);
        }

        /// <summary>
        /// An explicit footnote wins over the model's own. For example, passing null falls back to
        /// model.GetTooltipFootnote(). If that is none too, the result is null, and SetUpFootnote
        /// then hides the footnote parent.
        /// </summary>
        private string GetFootnote(string requestedFootnote)
        {
            if (requestedFootnote.IsNotNone())
                return requestedFootnote;

            string effectFootnote = model.GetTooltipFootnote();

            if (effectFootnote.IsNotNone())
                return effectFootnote;

            return null;
        }

        private Color GetFrameColor(bool frameColorByPositive)
        {
            // When frameColorByPositive is false, the model supplies its own color. When it is
            // true, the frame uses the shared positive or negative reward color, chosen by
            // model.IsPositive.
            if (!frameColorByPositive)
                return model.GetColor();

            return model.IsPositive
                ? MB.Settings.RewardColorCommonPositive
                : MB.Settings.RewardColorCommonNegative;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(ref nameText, "Name");
            this.EnsureComponent(ref descText, "Desc");
            this.EnsureComponent(ref labelText, "Label");
            this.EnsureComponent(ref icon, "IconParent/Icon");
            this.EnsureComponent(ref frame, "IconParent/BG");
            this.EnsureComponent(ref footnoteParent, "Footnote");
            this.EnsureComponent(ref footnoteText, "Footnote/Text");
            this.EnsureComponent(ref storageParent, "StorageCounter");
            this.EnsureComponent(ref storageCoutner, "StorageCounter/Counter");
            // The tooltip is left inactive in the prefab so that it appears only through Show.
            SetActive(false);
        }
    }
}
