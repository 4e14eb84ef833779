/*
 * Pops up a fading notice for each reputation change, or each penalty change when positive is
 * false, that carries a non-null reason. Repeated changes with the same reason arriving while the
 * notice is still shown are counted instead of restarting the count, and each one re-triggers the
 * fade. The header shows the signed amount and the description shows the reason with the running
 * count.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Services;
using TMPro;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Orders
{
    public class ReputationBarPrompt : GameMB
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TMP_Text header;
        [SerializeField] private TMP_Text desc;
        [SerializeField] private float showingTime = 2f;
        [SerializeField] private float showingSpeed = 1f;
        [SerializeField] private float hidingSpeed = 1f;
        [SerializeField] private Ease showingEase = Ease.OutCirc;
        [SerializeField] private Ease hidingEase = Ease.OutCirc;
        [LocalizationString]
        [SerializeField] private string headerText;
        [LocalizationString]
        [SerializeField] private string descText;
        [SerializeField] private bool positive;
        /// <summary>
        /// Last change shown; its reason is compared against incoming changes to decide whether to
        /// stack them.
        /// </summary>
        private ReputationChange currentChange;
        private int currentAmount;

        void Start()
        {
            if (positive)
            {
                SubscribeForReputation();
                return;
            }

            SubscribeForPenalty();
        }

        void SubscribeForReputation() =>
            ReputationService.OnReputationChanged.WhenActive(this).Where(rc => rc.reason != null)
                .Subscribe(ShowChange).AddTo(this);

        void SubscribeForPenalty() =>
            ReputationService.OnReputationPenaltyChanged.WhenActive(this).Where(rc => rc.reason != null)
                .Subscribe(ShowChange).AddTo(this);

        void ShowChange(ReputationChange change)
        {
            UpdateChange(change);
            SetTexts(change);
            Animate().Forget();
        }

        void UpdateChange(ReputationChange change)
        {
            // Stacks only while the canvas is still enabled, i.e. the previous fade has not
            // finished; once hidden, the same reason starts again at 1.
            if (canvas.enabled && change.reason == currentChange.reason)
            {
                currentAmount++;
                return;
            }

            currentAmount = 1;
            currentChange = change;
        }

        async Cysharp.Threading.Tasks.UniTaskVoid Animate()
        {
            canvas.enabled = true;
            // Pauses any fade still running on the group so it stops changing alpha while the new
            // fade-in starts from the current value.
            canvasGroup.DOPause();
            await canvasGroup.DOFade(1, 1 / showingSpeed).SetEase(showingEase)
                .AsyncWaitForCompletion().AsUniTask().AttachExternalCancellation(GetDestroyToken());
            // Stays fully visible for showingTime through the delay, then fades out over 1 /
            // hidingSpeed.
            await canvasGroup.DOFade(0, 1 / hidingSpeed).SetDelay(showingTime).SetEase(hidingEase)
                .AsyncWaitForCompletion().AsUniTask().AttachExternalCancellation(GetDestroyToken());
            canvas.enabled = false;
        }

        void SetTexts(ReputationChange change)
        {
            // The format puts a plus on positives, a minus on negatives and prints nothing for
            // zero, e.g. 1.5 → "+1.5", -2 → "-2", 0 → "".
            header.text = GetText(headerText, change.amount.ToString("+0.##;-0.##;"));
            desc.text = GetText(descText, change.reason, currentAmount);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(canvas, out canvas);
            this.EnsureComponent(canvasGroup, out canvasGroup);
            this.EnsureComponent(header, out header, "Header");
            this.EnsureComponent(desc, out desc, "Desc");
            canvas.enabled = false;
        }
    }
}
