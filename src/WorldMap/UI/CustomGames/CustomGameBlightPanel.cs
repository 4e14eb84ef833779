/*
 * Custom-game panel that turns blight on or off and picks its footprint and corruption amounts
 * from two sliders fed by customGameConfig option lists. SetUp or SetLayout sets the toggle and
 * the slider indices, then SetUpContent shows or hides the sliders and resizes the panel to match
 * the toggle, and every toggle click repeats that refresh. The getters turn the picked slider
 * index back into an option amount, and both amounts are 0 while blight is off.
 */
using Rendania.Model.Configs.CustomGame;
using Rendania.View;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameBlightPanel : MB
    {
        [HeaderAttribute( "Settings" )]
        [SerializeField]
        float defaultHeight = 290;
        [SerializeField]
        float inactiveHeight = 120;

        [SerializeField]
        ToggleButton toggle;
        [SerializeField]
        GameObject slidersContent;
        [SerializeField]
        FloatOptionsSliderPanel footprint;
        [SerializeField]
        FloatOptionsSliderPanel corruption;
        [SerializeField]
        VerticalLayoutGroup parentLayout;


        CustomGameConfig Config => MB.Settings.customGameConfig;


        /// <summary>
        /// SetUpToggle runs first because SetUpContent reads toggle.IsOn() to decide what to show.
        /// </summary>
        public void SetUp()
        {
            SetUpToggle();
            SetUpSliders();
            SetUpContent();
        }

        void SetUpToggle()
        {
            toggle.SetUp( Config.isBlightActiveDefault, OnToggleClicked );
        }

        void SetUpSliders()
        {
            footprint.SetUp( Config.blightFootprintOptions, Config.blightFootprintDefaultIndex, GetFootprintLabel );
            corruption.SetUp( Config.corruptionOptions, Config.corruptionDefaultIndex, GetCorruptionLabel );
        }

        void SetUpContent()
        {
            slidersContent.SetActive( toggle.IsOn() );
            // Panel height follows the toggle: with the serialized defaults it is 290 with the
            // sliders visible and 120 with them hidden.
            RectTransform.SetHeight( toggle.IsOn() ? defaultHeight : inactiveHeight );
            // Rebuilds the parent layout so the other panels in it move to fit the new height.
            parentLayout.ForceRebuild();
        }

        /// <summary>
        /// Restores saved values, and SetUpContent runs last so visibility and height match the
        /// restored toggle state.
        /// </summary>
        public void SetLayout( bool isBlightActive, int footprintIndex, int corruptionIndex )
        {
            toggle.SetUp( isBlightActive, OnToggleClicked );
            footprint.SetIndex( footprintIndex );
            corruption.SetIndex( corruptionIndex );

            SetUpContent();
        }

        void OnToggleClicked( bool isOn )
        {
            SetUpContent();
        }

        public bool GetBlightActive()
            => toggle.IsOn();

        public float GetFootprint()
        {
            // With blight off the slider's pick is ignored and the amount is 0, though
            // GetFootprintIndex still reports the index.
            if ( !toggle.IsOn() )
                return 0;

            var pickedIndex = footprint.GetPickedIndex();
            return Config.blightFootprintOptions[pickedIndex].amount;
        }

        public float GetCorruption()
        {
            if ( !toggle.IsOn() )
                return 0;

            var pickedIndex = corruption.GetPickedIndex();
            return Config.corruptionOptions[pickedIndex].amount;
        }

        public int GetFootprintIndex() => footprint.GetPickedIndex();

        public int GetCorruptionIndex() => corruption.GetPickedIndex();

        /// <summary>
        /// The label is the localized key filled with the option's amount formatted as a
        /// percentage.
        /// </summary>
        string GetFootprintLabel( FloatOption option )
            => GetText( "WorldUI_CustomGame_Blight_Footprint", MB.TextsService.GetPercentage( option.amount.RoundToPerc() ) );

        string GetCorruptionLabel( FloatOption option )
            => GetText( "WorldUI_CustomGame_Blight_Corruption", MB.TextsService.GetPercentage( option.amount.RoundToPerc() ) );


        void EditorSetUp()
        {
            this.EnsureComponent( toggle, out toggle, "Toggle" );
            EnsureComponent( slidersContent, out slidersContent, "Sliders" );
            this.EnsureComponent( footprint, out footprint, "Sliders/Footprint" );
            this.EnsureComponent( corruption, out corruption, "Sliders/Corruption" );
            this.EnsureComponent( parentLayout, out parentLayout, null, 1 );
        }
    }
}
