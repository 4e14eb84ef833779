/*
 * Tooltip describing one cycle perk. Show stores the perk's state and effect model, fills the
 * name, description, label, frame colour, icon and duration footnote from them, then animates in
 * at the target rect. Its show delay comes from tooltipsConfig.rewardDelay, and EditorSetUp leaves
 * it inactive so it starts hidden.
 */
using Rendania.Model.Meta;
using Rendania.View.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.Perks
{
    public class CyclePerkTooltip : Tooltip, IWorldObject
    {
        [SerializeField]
        TMP_Text nameText, descText, labelText, footnoteText;
        [SerializeField]
        GameObject footnoteParent;
        [SerializeField]
        Image frame;
        [SerializeField]
        Image icon;

        CyclePerkState state;
        CycleEffectModel model;


        /// <summary>
        /// All fields are set before AnimateShow, so the content matches the hovered perk when the
        /// tooltip appears.
        /// </summary>
        public void Show( RectTransform target, TooltipSettings settings, CyclePerkState state, CycleEffectModel model )
        {
            this.state = state;
            this.model = model;

            SetUpTexts();
            SetUpFrame();
            SetUpIcon();
            SetUpFootnote();

            AnimateShow( target, settings );
        }

        void SetUpTexts()
        {
            nameText.text = model.DisplayName;
            descText.text = model.Description;
            labelText.text = model.label.ToString();
        }

        void SetUpFrame()
        {
            frame.color = model.GetColor();
        }

        void SetUpIcon()
        {
            icon.sprite = model.Icon;
        }

        protected override float GetShowDelay()
            => MB.Settings.tooltipsConfig.rewardDelay;


        /// <summary>
        /// The footnote object shows only for perks with a duration. Without one, the text is set
        /// to null and the footnote stays hidden.
        /// </summary>
        void SetUpFootnote()
        {
            footnoteText.text = GetDurationText();
            footnoteParent.SetActive( model.HasDuration );
        }

        string GetDurationText()
        {
            if ( !model.HasDuration )
                return null;

            // Fills the suffix key with wonGamesLeft, which comes from the perk's state rather
            // than from the model.
            return GetText( "WorldUI_CyclePerksHUD_GamesLeftSufix", state.wonGamesLeft );
        }


        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent( nameText, out nameText, "Name" );
            this.EnsureComponent( descText, out descText, "Desc" );
            this.EnsureComponent( labelText, out labelText, "Label" );
            this.EnsureComponent( icon, out icon, "IconParent/Icon" );
            this.EnsureComponent( frame, out frame, "IconParent/BG" );
            EnsureComponent( footnoteParent, out footnoteParent, "Footnote" );
            this.EnsureComponent( footnoteText, out footnoteText, "Footnote/Text" );

            SetActive( false );
        }
    }
}
