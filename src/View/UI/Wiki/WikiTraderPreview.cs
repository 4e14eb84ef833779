/*
 * Shows one trader in the wiki. Show stores the trader, then sets the icon and the name,
 * description and label texts from it. The label text is the display name of the trader's label.
 * EditorSetUp finds each reference by its child path.
 */
using Rendania.Model;
using Rendania.Model.Trade;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI.Wiki {
  public class WikiTraderPreview : MB {

    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text labelText;
    [SerializeField] TMP_Text descText;
    [SerializeField] Image icon;
    TraderModel trader;

    public void Show(TraderModel trader) {
      this.trader = trader;
      SetUpIcon();
      SetUpTexts();
    }

    void SetUpIcon() => icon.sprite = trader.icon;

    void SetUpTexts() {
      nameText.text = trader.displayName.Text;
      descText.text = trader.description.Text;
      labelText.text = trader.label.displayName.Text;
    }

    void EditorSetUp() {
      EnsureComponent(nameText, out nameText, "Name");
      EnsureComponent(descText, out descText, "Desc");
      EnsureComponent(labelText, out labelText, "Label");
      EnsureComponent(icon, out icon, "IconParent/Icon");
    }
  }
}
