/*
 * Fills one roadmap row from a feature: the icon, the name text, and a checkmark shown only for
 * completed features. Completion also switches the frame and background sprites between their
 * default and completed variants. SetUp stores the feature, applies each part and activates the
 * row.
 */
using Rendania.Model.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
    public class RoadmapSlot : MB
    {
        #region Refs

        /// <summary>
        /// Paired sprites: the completed variant is used when feature.completed is true, the
        /// default one otherwise.
        /// </summary>
        [Header("Refs")]
        [SerializeField]
        private Sprite iconFrameDefault;
        [SerializeField]
        private Sprite iconFrameCompleted;
        [SerializeField]
        private Sprite bgDefault;
        [SerializeField]
        private Sprite bgCompleted;

        #endregion

        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image iconFrame;
        [SerializeField]
        private Image bg;
        [SerializeField]
        private GameObject checkmark;
        [SerializeField]
        private TMP_Text text;

        private RoadmapFeature feature;

        public void SetUp(RoadmapFeature feature)
        {
            this.feature = feature;
            // The images, text and checkmark each read the stored feature, so it is assigned
            // before they run.
            SetUpImages();
            SetUpText();
            SetUpCheckmark();
            SetActive(true);
        }

        private void SetUpImages()
        {
            icon.sprite = feature.image;
            iconFrame.sprite = feature.completed ? iconFrameCompleted : iconFrameDefault;
            bg.sprite = feature.completed ? bgCompleted : bgDefault;
        }

        private void SetUpText()
        {
            text.SetText(feature.displayName);
        }

        private void SetUpCheckmark()
        {
            // The checkmark follows the same flag as the sprites, so it can never disagree with
            // them.
            checkmark.SetActive(feature.completed);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Mask/Icon");
            this.EnsureComponent(iconFrame, out iconFrame, "Mask/Frame");
            this.EnsureComponent(bg, out bg, "BG");
            EnsureComponent(checkmark, out checkmark, "Checkmark");
            this.EnsureComponent(text, out text, "Desc");
        }
    }
}
