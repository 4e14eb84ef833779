/*
 * Drives a slider that snaps across a fixed array of float options. It places one marker per
 * option along the track and labels the current option. SetUp stores the options and starting
 * index, sets the slider range to 0..Length-1 and lays out the markers. After that, slider moves
 * are rounded to an index, which refreshes the label. The label comes from the optional callback,
 * or from the option's own label text when no callback is given.
 */
using System;
using System.Collections.Generic;
using UniRx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rendania.Model.Configs.CustomGame;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class FloatOptionsSliderPanel : MB
    {
        [SerializeField] private Slider slider;
        [SerializeField] private TMP_Text label;
        [SerializeField] private List<RectTransform> slots;

        private FloatOption[] options;
        private int currentIndex;
        private Func<FloatOption, string> labelCallback;


        private void Start()
        {
            PrepareForInput();
        }

        private void PrepareForInput()
        {
            // The subscription is made in Start, so slider changes made before Start do not update
            // currentIndex or the label.
            slider.OnValueChangedAsObservable().Subscribe(OnValueChanged).AddTo(this);
        }

        public void SetUp(
            FloatOption[] options,
            int currentIndex,
            Func<FloatOption, string> labelCallback = null
        )
        {
            this.options = options;
            this.currentIndex = currentIndex;
            this.labelCallback = labelCallback;

            SetUpSlider();
            SetUpSlots();
            UpdateLabel();
        }

        private void SetUpSlots()
        {
            int i = 0;
            foreach (var option in options)
            {
                var marker = this.GetOrCreate(slots, i);
                SetUpMarker(marker, i++);
            }
            this.HideRest(slots, i);
        }

        private void SetUpMarker(RectTransform marker, int index)
        {
            // Markers are spread evenly from 0 to 1; the 1f forces float division. With 4 options
            // they sit at 0, 1/3, 2/3 and 1.
            marker.SetNormalizedXPosition(marker.parent.GetRectTransform(),
                index / (options.Length - 1f));
            marker.SetActive(true);
        }

        /// <summary>
        /// This only moves the slider. currentIndex and the label change through OnValueChanged.
        /// </summary>
        public void SetIndex(int reputationIndex)
        {
            slider.value = reputationIndex;
        }

        private void SetUpSlider()
        {
            // maxValue is set before value so the starting index is not clamped to the old range.
            // Setting value here matches currentIndex, so OnValueChanged ignores it.
            slider.maxValue = options.Length - 1;
            slider.value = currentIndex;
        }

        private void UpdateLabel()
        {
            if (labelCallback != null)
                label.text = labelCallback(options[GetPickedIndex()]);
            else
                label.text = options[GetPickedIndex()].label.Text;
        }

        private void OnValueChanged(float value)
        {
            // For example, a value of 2.4 gives index 2. A value that maps to the current index
            // returns early, with no label update.
            var newIndex = value.RoundToInt();
            if (newIndex == currentIndex)
                return;
            currentIndex = newIndex;
            UpdateLabel();
        }


        public int GetPickedIndex()
        {
            return currentIndex;
        }


        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(slider, out slider, "Slider");
            this.EnsureComponent(label, out label, "Label");
            this.EnsureArray(slots, out slots, "Slider/Slots");
        }

        #endregion
    }
}
