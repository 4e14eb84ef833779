/*
 * Draws a two-sided reputation bar: a positive fill toward winning and a negative fill toward
 * losing, each with evenly spaced segment ticks and extra markers for upcoming rewards and altar
 * charges. Subscribe runs once after the game is ready and hooks value changes to animated fills.
 * SetUp runs on every enable and snaps the fills straight to the stored objective values. Reward
 * markers are also rebuilt whenever positive reputation animates, and altar markers whenever the
 * altar pick changes. All marker methods share one placement rule: position is proportional to
 * index over the win or lose threshold.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using Rendania.Services;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UniRx;

namespace Rendania.View.HUD.Orders
{
    public class ReputationBar : GameMB
    {
        [Header("Animation")]
        [SerializeField] private Ease ease = Ease.OutCirc;
        /// <summary>
        /// Tween duration is 1 / fillSpeed, so 3 gives about 0.33 seconds per fill change.
        /// </summary>
        [SerializeField] private float fillSpeed = 3f;

        [Header("Segments Settings")]
        [SerializeField] private float markerRatio = 57f;

        [SerializeField] private Slider positiveFill;
        [SerializeField] private Slider negativeFill;

        [SerializeField] private RectTransform positiveBar;
        [SerializeField] private RectTransform negativeBar;
        [SerializeField] private List<RectTransform> segmentsMarkers;
        [SerializeField] private List<RectTransform> penaltySegmentsMarkers;
        [SerializeField] private List<RectTransform> rewardsMarkers;
        [SerializeField] private List<RectTransform> altarMarkers;

        void Start() => CallWhenGameReady(Subscribe);

        void Subscribe()
        {
            // The current value is skipped here because SetUp has already set the fill directly,
            // so enabling the bar does not replay an animation.
            ReputationService.Reputation.SkipLatestValueOnSubscribe().WhenActive(this).Subscribe(AnimatePositiveReputation).AddTo(this);
            ReputationService.ReputationPenalty.SkipLatestValueOnSubscribe().WhenActive(this).Subscribe(AnimateNegativeReputation).AddTo(this);
            AltarService.OnPickChanged.Subscribe(_ => SetUpAltarMarkers()).AddTo(this);
        }

        public void OnEnable() => CallWhenGameReady(SetUp);

        void SetUp()
        {
            SetUpSegmentsFill();
            SetUpMarkers();
            SetUpSegments();
            SetUpAltarMarkers();
            SetUpPenaltySegments();
        }

        void SetUpSegmentsFill()
        {
            // Fills hold a ratio of value to threshold, e.g. 4 penalty out of 10 to lose gives
            // 0.4.
            negativeFill.value = StateService.GameObjectives.reputationPenalty / ReputationService.GetReputationPenaltyToLoose();
            positiveFill.value = StateService.GameObjectives.reputation / ReputationService.GetReputationToWin();
        }

        void AnimatePositiveReputation(float value)
        {
            DOTweenModuleUI.DOValue(positiveFill, value / ReputationService.GetReputationToWin(), 1 / fillSpeed)
                .SetEase(ease);
            // Rebuilt after each reputation change because ShouldShowMarker hides reward markers
            // at or below the current reputation.
            SetUpMarkers();
        }

        void AnimateNegativeReputation(float value)
        {
            DOTweenModuleUI.DOValue(negativeFill, value / ReputationService.GetReputationPenaltyToLoose(), 1 / fillSpeed)
                .SetEase(ease);
        }

        void SetUpSegments()
        {
            int used = 0;

            // Starts at 1 and stops below the threshold, so a threshold of 10 places 9 ticks and
            // none at either end of the bar.
            for (int i = 1; i < ReputationService.GetReputationToWin(); i++)
            {
                SetUpMarker(this.GetOrCreate(segmentsMarkers, used++), i);
            }

            // Markers beyond the count placed in this pass are handed to HideRest, which keeps
            // stale ticks from an earlier, larger threshold out of view.
            this.HideRest(segmentsMarkers, used);
        }

        void SetUpPenaltySegments()
        {
            int used = 0;

            for (int i = 1; i < ReputationService.GetReputationPenaltyToLoose(); i++)
            {
                SetUpPenaltyMarker(this.GetOrCreate(penaltySegmentsMarkers, used++), i);
            }

            this.HideRest(penaltySegmentsMarkers, used);
        }

        void SetUpMarkers()
        {
            int used = 0;

            for (int i = 1; i < ReputationService.GetReputationToWin(); i++)
            {
                // Only thresholds not yet reached that also carry a reward get a marker.
                if (ShouldShowMarker(i))
                {
                    SetUpMarker(this.GetOrCreate(rewardsMarkers, used++), i);
                }
            }

            this.HideRest(rewardsMarkers, used);
        }

        void SetUpAltarMarkers()
        {
            int used = 0;

            for (int i = 1; i < ReputationService.GetReputationToWin(); i++)
            {
                if (ShouldShowAltarMarker(i))
                {
                    SetUpMarker(this.GetOrCreate(altarMarkers, used++), i);
                }
            }

            this.HideRest(altarMarkers, used);
        }

        bool ShouldShowMarker(int index) =>
            index > ReputationService.Reputation.Value && ReputationRewardsService.HasRewardFor(index);

        bool ShouldShowAltarMarker(int index) =>
            EffectsService.IsAltarActive() && index > StateService.Altar.lastPickedCharge && AltarService.HasChargeFor(index);

        void SetUpMarker(RectTransform marker, int index)
        {
            // The positive side uses a negative offset, e.g. markerRatio 57, threshold 10, index 3
            // gives -17.1; the penalty side mirrors it with a positive sign.
            marker.SetNormalizedXPosition(marker.parent.GetRectTransform(),
                -markerRatio * index / ReputationService.GetReputationToWin());
            marker.SetActive(true);
        }

        void SetUpPenaltyMarker(RectTransform marker, int index)
        {
            marker.SetNormalizedXPosition(marker.parent.GetRectTransform(),
                +markerRatio * index / ReputationService.GetReputationPenaltyToLoose());
            marker.SetActive(true);
        }

        /// <summary>
        /// Fills the serialized references from the named child paths, so renaming children in the
        /// prefab breaks this lookup.
        /// </summary>
        void EditorSetUp()
        {
            this.EnsureComponent(positiveBar, out positiveBar, "Positive");
            this.EnsureComponent(negativeBar, out negativeBar, "Negative");
            this.EnsureComponent(positiveFill, out positiveFill, "Positive/Bar");
            this.EnsureComponent(negativeFill, out negativeFill, "Negative/Bar");
            this.EnsureArray(segmentsMarkers, out segmentsMarkers, "Positive/Segments");
            this.EnsureArray(penaltySegmentsMarkers, out penaltySegmentsMarkers, "Negative/Segments");
            this.EnsureArray(rewardsMarkers, out rewardsMarkers, "Positive/Markers");
            this.EnsureArray(altarMarkers, out altarMarkers, "Positive/AltarMarkers");
        }
    }
}
