/*
 * Tooltip that fills in a name, description, icon and optional label, then hands off to the base
 * class's AnimateShow. Both Show overloads hide the footnote, so ShowFootnote must be called after
 * Show. SwitchLabel toggles the label and its background and keeps the description sizer's padding
 * in step with them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Rendania.View {
	public class ModelTooltip : Tooltip {

		[SerializeField] TMP_Text nameText;
		[SerializeField] TMP_Text descText;
		[SerializeField] TMP_Text labelText;
		[SerializeField] TMP_Text footnoteText;
		[SerializeField] GameObject footnoteParent;
		[SerializeField] RectTransform labelBG;
		[SerializeField] TextSizer descResizer;
		[SerializeField] Image icon;

		public void Show(RectTransform target, string name, string label, string desc, Sprite sprite, TooltipSettings tooltipSettings = null) {
			SetUpTexts(name, desc);
			SetUpIcon(sprite);
			SetUpLabel(label);
			HideFootnote();
			
			AnimateShow(target, tooltipSettings);
		}

		public void Show(RectTransform target, string name, string desc, Sprite sprite, TooltipSettings tooltipSettings = null) {
			SetUpTexts(name, desc);
			SetUpIcon(sprite);
			SwitchLabel(false);
			HideFootnote();
			
			AnimateShow(target, tooltipSettings);
		}
		
		public void ShowFootnote(string footnote) {
			// When IsNotNone fails, the parent is hidden, but the text is still assigned.
			footnoteParent.SetActive(footnote.IsNotNone());
			footnoteText.text = footnote;
		}

		void HideFootnote() {
			footnoteParent.SetActive(false);
		}

		void SetUpTexts(string name, string desc) {
			nameText.text = name;
			descText.text = desc;
		}

		void SetUpIcon(Sprite sprite) {
			icon.sprite = sprite;
		}

        void SetUpLabel(string label) {
			labelText.text = label;
			SwitchLabel(true);
		}

		void SwitchLabel(bool isOn) {
			// The previous state and the background height are read before toggling, because the
			// change is detected from labelText's activeSelf.
			var wasOn = labelText.gameObject.activeSelf;
			var height = labelBG.rect.height;
			labelBG.SetActive(isOn);
			labelText.SetActive(isOn);

			// Padding changes only on a real off-to-on or on-to-off switch, so repeated calls do
			// not stack. For example, with a background height of 30 and the label off,
			// SwitchLabel(true) adds 30 to padding.y and SwitchLabel(false) subtracts it again.
			if (!wasOn && isOn) {
				descResizer.padding += new Vector2(0, height);
				descResizer.Refresh();
			}
			if (wasOn && !isOn) {
				descResizer.padding -= new Vector2(0, height);
				descResizer.Refresh();
			}
		}

		/// <summary>
		/// The delay comes from the shared tooltips config.
		/// </summary>
		protected override float GetShowDelay() {
			return Settings.tooltipsConfig.modelTooltipDelay;
		}

		protected override void EditorSetUp() {
			base.EditorSetUp();
			
			this.EnsureComponent(out nameText, "Name");
			this.EnsureComponent(out descText, "Desc");

			this.EnsureComponent(out labelBG, "LabelBG");
			this.EnsureComponent(out labelText, "Label");
			this.EnsureComponent(out descResizer, "Desc");

			EnsureComponent(footnoteParent, out footnoteParent, "Footnote");
			this.EnsureComponent(out footnoteText, "Footnote/Text");
			
			this.EnsureComponent(out icon, "IconParent/Icon");
		}
	}
}
