/*
 * Preview panel for a water spring. Show fills the name, description and water icon, offers the
 * extractor building slot, and starts a looped sound for the spring's water. The shown spring is
 * kept in a static field that the tooltips and the sound's stop check read. Update closes the
 * panel on cancel input or when no spring is set, and clicking an unlocked extractor requests its
 * construction and closes the panel.
 */
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Model.Sound;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.MapObjects.UI
{
    public class SpringPanel : PreviewPanel
    {
        #region UI

        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text descText;
        [SerializeField] Image waterIcon;
        [SerializeField] SimpleTooltipRemoteTrigger waterTrigger;
        [SerializeField] BuildingSlot extractorSlot;

        #endregion

        /// <summary>
        /// Static, so it is shared by every instance. Hide sets it back to null.
        /// </summary>
        public static Spring current;
        public static SpringPanel Instance;
        protected override void Start()
        {
            base.Start();
            Instance = this;
            StartTriggers();
        }

        void StartTriggers()
        {
            // The tooltip callbacks read the water of whichever spring is current when the tooltip
            // opens.
            waterTrigger.SetUp(GetWaterTooltipHeader, GetWaterTooltipDesc);
        }

        public void Show(Spring spring)
        {
            if (spring == current)
                return;

            SetUp();
            SetCurrent(spring);
            SetUpWater();
            SetUpMainPanel();
            SetUpExtractors();
            PlayBackgroundSound();
        }

        void SetCurrent(Spring spring)
        {
            current = spring;
        }

        void SetUpMainPanel()
        {
            nameText.SetText(current.Model.displayName);
            descText.SetText(current.Model.description);
        }

        void SetUpWater()
        {
            waterIcon.sprite = current.Model.water.roundIcon;
        }

        void Update()
        {
            if (!IsActive())
                return;

            if (MB.InputService.WasCanceled() || current == null)
                Hide();
        }

        /// <summary>
        /// Focus is released using current's field before current is cleared.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            if (current != null)
                GameMB.GameBlackboardService.OnFocusReleased.OnNext(current.Field);
            current = null;
        }

        string GetWaterTooltipHeader()
        {
            return current.Model.water.GetNameWithIcon();
        }

        string GetWaterTooltipDesc()
        {
            return current.Model.water.description.Text;
        }

        /// <summary>
        /// A water with no loop set plays nothing. playedFor captures the spring at start, so the
        /// loop stops once the panel is destroyed, currentPreview is null, or another spring
        /// becomes current.
        /// </summary>
        void PlayBackgroundSound()
        {
            var loop = current.Model.water.springPaneLoop?.GetNext();
            var playedFor = current;

            if (loop == null)
                return;

            MB.SoundsManager.PlayLoopedSoundEffect(loop, () => ShouldStopBackgroundSound(playedFor));
        }

        bool ShouldStopBackgroundSound(Spring playedFor)
        {
            return Destroyed || currentPreview == null || playedFor != current;
        }

        /// <summary>
        /// The slot always offers the rainpunkConfig extractor. It is dimmed while locked, and a
        /// click then only plays the failure sound.
        /// </summary>
        void SetUpExtractors()
        {
            extractorSlot.SetUp(MB.Settings.rainpunkConfig.extractor, OnExtractorClicked);
            extractorSlot.SetDimmed(!GameMB.GameContentService.IsUnlocked(MB.Settings.rainpunkConfig.extractor));
        }

        void OnExtractorClicked(BuildingModel model)
        {
            if (!GameMB.GameContentService.IsUnlocked(model))
            {
                PlayFailedClickSound();
                return;
            }

            GameMB.GameBlackboardService.BuildingConstructionRequested.OnNext(model);
            Hide();

            PlayRegularClickSound();
        }
        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(nameText, out nameText, "Content/MainPanel/Name");
            this.EnsureComponent(descText, out descText, "Content/MainPanel/Desc");
            this.EnsureComponent(waterIcon, out waterIcon, "Content/PressurePanel/Water/Mask/Icon");
            this.EnsureComponent(waterTrigger, out waterTrigger, "Content/PressurePanel/Water");

            this.EnsureComponent(extractorSlot, out extractorSlot, "Content/SpringPanel/Extractors/BuildingSlot");
        }

        #endregion
    }
}
