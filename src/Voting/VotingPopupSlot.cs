/*
 * One voting option: shows the feature image, a localized description and button label, and hands
 * its feature data back through the callback when the button is clicked.
 */
using System.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Voting
{
    public class VotingPopupSlot : MB
    {
        [SerializeField] private Image image;
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text desc;
        [SerializeField] private TMP_Text buttonText;

        private VoteFeatureData data;
        private Action<VoteFeatureData> callback;

        private void Start()
        {
            // The listener is added once; SetUp only swaps the data and callback that Vote reads.
            button.onClick.AddListener(Vote);
        }

        public void SetUp(VoteFeatureData data, Sprite sprite, Action<VoteFeatureData> callback)
        {
            this.data = data;
            this.callback = callback;
            SetUpImage(sprite);
            SetUpTexts(data);
            SetActive(true);
        }

        private void SetUpImage(Sprite sprite)
        {
            image.sprite = sprite;
        }

        private void SetUpTexts(VoteFeatureData data)
        {
            desc.text = GetText(data.descTexts, data.descKey);
            buttonText.text = GetText(data.nameTexts, data.nameKey);
        }

        /// <summary>
        /// Falls back in steps: a key known to TextsService wins, an empty remote list shows the
        /// raw key, otherwise the entry for the current locale is used, else the first entry. E.g.
        /// with the key missing locally and the current locale absent from nameTexts, the first
        /// entry's text becomes the label.
        /// </summary>
        private string GetText(RemoteTextData[] texts, string key)
        {
            if (TextsService.HasKey(key))
                return GetText(key);
            
            if (texts.Length == 0)
                return key;
            
            var text = texts.FirstOrDefault(rt => rt.loca == TextsService.CurrentLocaCode);
            return text == null ? texts.First().text : text.text;
        }

        private void Vote()
        {
            callback(data);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(image, out image, "Mask/Image");
            this.EnsureComponent(button, out button, "Button");
            this.EnsureComponent(desc, out desc, "Desc");
            this.EnsureComponent(buttonText, out buttonText, "Button/Text");
        }
    }
}
