/*
 * Fills the effect preview from one EffectModel: icon and frame color, name, description and a
 * rarity label. Show stores the effect in the field that the SetUp steps read, so it must run
 * before them.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI.Wiki
{
    public class WikiEffectPreview : MB
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text labelText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private Image icon;
        [SerializeField] private Image frame;

        private EffectModel effect;
        
        // --

        public void Show(EffectModel effect)
        {
            this.effect = effect;
            
            SetUpIcon();
            SetUpTexts();
        }

        private void SetUpIcon()
        {
            icon.sprite = effect.GetIcon();
            frame.color = effect.GetColor();
        }
        
        private void SetUpTexts()
        {
            nameText.text = effect.DisplayName;
            descText.text = effect.Description;
            // The label shows what GetText returns for the rarity's key, not the enum name itself.
            labelText.text = GetText(GetRarityKey());
        }

        private string GetRarityKey()
        {
            // Each of the six named rarities maps to its own key; any other value falls back to
            // the None key.
            switch (effect.rarity)
            {
                case EffectRarity.Common:
                    return Texts.RarityKeys.Common;
                case EffectRarity.Uncommon:
                    return Texts.RarityKeys.Uncommon;
                case EffectRarity.Rare:
                    return Texts.RarityKeys.Rare;
                case EffectRarity.Epic:
                    return Texts.RarityKeys.Epic;
                case EffectRarity.Legendary:
                    return Texts.RarityKeys.Legendary;
                case EffectRarity.Mythic:
                    return Texts.RarityKeys.Mythic;

                default:
                    return Texts.RarityKeys.None;
            }
        }

        #region Editor
        private void EditorSetUp()
        {
            EnsureComponent(nameText, out nameText, "Name");
            EnsureComponent(descText, out descText, "Desc");
            EnsureComponent(labelText, out labelText, "Label");
            EnsureComponent(icon, out icon, "IconParent/Icon");
            EnsureComponent(frame, out frame, "IconParent/Frame");
        }
        #endregion
    }
}
