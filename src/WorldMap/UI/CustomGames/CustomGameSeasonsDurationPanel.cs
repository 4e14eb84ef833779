/*
 * Builds three season-length sliders for a custom game from the option arrays and default indices
 * in the custom game config, and reads the player's choices back. SetUp must run before any
 * getter, because each duration getter indexes a config array with its slider's picked index.
 * SetLayout moves the sliders to saved indices. The drizzle and clearance getters round the option
 * amount to an int, while the storm getter returns the float unchanged. The index getters return
 * the raw slider positions, which suits saving and restoring a layout.
 */
using UnityEngine;
using Rendania.Model.Configs.CustomGame;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameSeasonsDurationPanel : WorldMB
    {
        [SerializeField] private FloatOptionsSliderPanel drizzle;
        [SerializeField] private FloatOptionsSliderPanel clearance;
        [SerializeField] private FloatOptionsSliderPanel storm;


        private CustomGameConfig Config => Settings.customGameConfig;


        public void SetUp()
        {
            SetUpSliders();
        }

        private void SetUpSliders()
        {
            // The label methods are passed in as callbacks. Each slider calls its callback with
            // the option at its picked index, once at setup and again whenever the pick changes.
            drizzle.SetUp(
                Config.drizzleDurationOptions,
                Config.drizzleDurationDefaultIndex,
                GetDrizzleLabel
            );
            clearance.SetUp(
                Config.clearanceDurationOptions,
                Config.clearanceDurationDefaultIndex,
                GetClearanceLabel
            );
            storm.SetUp(
                Config.stormDurationOptions,
                Config.stormDurationDefaultIndex,
                GetStormLabel
            );
        }

        /// <summary>
        /// This only sets slider values. Each slider's picked index and label then follow through
        /// its value-changed subscription, and the Unity slider clamps an index outside
        /// 0..options-1 to that range.
        /// </summary>
        public void SetLayout(int drizzleIndex, int clearanceIndex, int stormIndex)
        {
            drizzle.SetIndex(drizzleIndex);
            clearance.SetIndex(clearanceIndex);
            storm.SetIndex(stormIndex);
        }

        public int GetDrizzleDuration()
        {
            // The amount is rounded to a whole number here, unlike GetStormDuration, which hands
            // back the float amount as it is.
            return Config.drizzleDurationOptions[drizzle.GetPickedIndex()].amount.RoundToInt();
        }

        public int GetClearanceDuration()
        {
            return Config.clearanceDurationOptions[clearance.GetPickedIndex()].amount.RoundToInt();
        }

        public float GetStormDuration()
        {
            return Config.stormDurationOptions[storm.GetPickedIndex()].amount;
        }

        public int GetDrizzleIndex()
        {
            return drizzle.GetPickedIndex();
        }

        public int GetClearanceIndex()
        {
            return clearance.GetPickedIndex();
        }

        public int GetStormIndex()
        {
            return storm.GetPickedIndex();
        }

        private string GetDrizzleLabel(FloatOption option)
        {
            // The localized season name is joined to the option amount, which RichTextService
            // formats as a minutes-and-seconds timer.
            return $"{GetText(Texts.Drizzle)}: {RichTextService.GetMinSecTimer(option.amount)}";
        }

        private string GetClearanceLabel(FloatOption option)
        {
            return $"{GetText(Texts.Clearance)}: {RichTextService.GetMinSecTimer(option.amount)}";
        }

        private string GetStormLabel(FloatOption option)
        {
            return $"{GetText(Texts.Storm)}: {RichTextService.GetMinSecTimer(option.amount)}";
        }


        #region Editor

        /// <summary>
        /// This editor-only wiring binds each slider by its child path under the scroll view
        /// content, so the paths must match the prefab hierarchy.
        /// </summary>
        private void EditorSetUp()
        {
            this.EnsureComponent(drizzle, out drizzle, "Content/Left/Scroll View/Viewport/Content/Seasons/Drizzle");
            this.EnsureComponent(clearance, out clearance, "Content/Left/Scroll View/Viewport/Content/Seasons/Clearance");
            this.EnsureComponent(storm, out storm, "Content/Left/Scroll View/Viewport/Content/Seasons/Storm");
        }

        #endregion
    }
}
