/*
 * Runs the user report flow. A request from the blackboard or the submit-report input stores the
 * command, then hides the caller canvas, turns input off, locks game time and shows the overlay
 * and report popup. It waits until the popup's state is back to Idle, then undoes each step.
 * isActive makes the hotkey ignored while a report is open. wasPaused is captured before time is
 * locked, so the release can bring back the earlier pause state.
 */
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using UniRx;
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Controller
{
    public class ReportController : GameMB
    {
        [SerializeField]
        GameObject content;
        [SerializeField]
        UserReportingScript userReportPopup;
        [SerializeField]
        Image blend;

        /// <summary>
        /// The command of the current report, replaced on every request. Its callerCanvas may be
        /// null.
        /// </summary>
        UserReportCommand command;
        bool isActive;
        bool wasPaused;

        void Start()
        {
            SwitchContent(false);
            CallWhenControllerReady(SetUp);
        }

        void SetUp()
        {
            MB.BlackboardService
                .UserReportRequested
                .WhenActive(this)
                .Subscribe(OnReportRequested)
                .AddTo(this);

            MB.RXService
                .EveryUpdate()
                .WhenActive(this)
                .Subscribe(_ => SelfUpdate())
                .AddTo(this);
        }

        void SelfUpdate()
        {
            // The hotkey is ignored while a report is in progress.
            if (isActive)
            {
                return;
            }

            if (MB.InputService.WasTriggered(MB.InputConfig.SubmitReport, true))
            {
                OnReportRequested(CreateDefaultCommand());
            }
        }

        UserReportCommand CreateDefaultCommand()
        {
            return new UserReportCommand();
        }

        void OnReportRequested(UserReportCommand command)
        {
            this.command = command;
            Report().Forget();
        }

        async UniTaskVoid Report()
        {
            // Screenshots from an earlier report are cleared before a new one starts.
            ClearScreenshots();
            LockForUserReport();
            ConfigurateReportLimits();

            userReportPopup.CreateUserReport();

            // Polls IsFInished until the popup reports Idle, with the wait tied to this
            // component's destroy token.
            await Tasks.WaitUntil(IsFInished, GetDestroyToken());

            ReleaseAfterUserReport();
        }

        bool IsFInished() => userReportPopup.State == UserReportingState.Idle;

        void ClearScreenshots()
        {
            UnityUserReporting.CurrentClient.ClearScreenshots();
        }

        static void ConfigurateReportLimits()
        {
            // Caps the data per report at 30 frames per measure, 100 events, 150 measures and 2
            // screenshots.
            UnityUserReporting.CurrentClient.Configuration.FramesPerMeasure = 30;
            UnityUserReporting.CurrentClient.Configuration.MaximumEventCount = 100;
            UnityUserReporting.CurrentClient.Configuration.MaximumMeasureCount = 150;
            UnityUserReporting.CurrentClient.Configuration.MaximumScreenshotCount = 2;
        }

        void LockForUserReport()
        {
            isActive = true;
            // Read before LockTime, so it reflects the state from before this report. ReleaseTime
            // passes its negation to Release.
            wasPaused = IsGamePaused();

            SwitchCallerCanvas(false);
            SwitchInput(false);
            LockTime();
            SwitchBlend(true);
            SwitchContent(true);
        }

        void ReleaseAfterUserReport()
        {
            SwitchCallerCanvas(true);
            SwitchInput(true);
            ReleaseTime();
            SwitchBlend(false);
            SwitchContent(false);

            isActive = false;
        }

        void SwitchCallerCanvas(bool isOn)
        {
            if (command.callerCanvas == null)
            {
                return;
            }

            // The canvas is hidden through alpha 0 rather than deactivated.
            command.callerCanvas.alpha = isOn ? 1 : 0;
        }

        void SwitchInput(bool isOn)
        {
            // The flag is inverted before being passed, with this component as the owner, so
            // SwitchInput(false) passes true.
            MB.InputService.SwitchInput(this, !isOn);
        }

        void SwitchBlend(bool isOn)
        {
            // The overlay change is applied one frame later through TimerFrame(1).
            MB.RXService
                .TimerFrame(1)
                .Subscribe(_ => blend.SetActive(isOn));
        }

        bool IsGamePaused()
        {
            // Outside an active game this reports not paused.
            return GameMB.IsGameActive && GameMB.TimeScaleService.IsPaused();
        }

        void LockTime()
        {
            // No time lock is taken outside an active game, and ReleaseTime has the same guard.
            if (!GameMB.IsGameActive)
            {
                return;
            }

            GameMB.TimeScaleService.Lock(this, null, false);
        }

        void ReleaseTime()
        {
            if (!GameMB.IsGameActive)
            {
                return;
            }

            GameMB.TimeScaleService.Release(this, !wasPaused);
        }

        void SwitchContent(bool isOn)
        {
            content.SetActive(isOn);
        }

        void EditorSetUp()
        {
            EnsureComponent(content, out content, "Content");
            this.EnsureComponent(blend, out blend, "Content/Blend");
            this.EnsureComponent(userReportPopup, out userReportPopup, "Content/UserReporting");
            EditorHide();
            blend.SetActive(false);
        }

        void EditorShow()
        {
            SwitchContent(true);

            foreach (var canvas in GetComponentsInChildren<Canvas>(true))
            {
                canvas.enabled = true;
            }
        }

        void EditorHide()
        {
            SwitchContent(false);

            foreach (var canvas in GetComponentsInChildren<Canvas>(true))
            {
                canvas.enabled = false;
            }

            // GetComponentsInChildren includes this object's own Canvas, so the loop turns it off
            // and this line turns it back on.
            GetComponent<Canvas>().enabled = true;
        }
    }

    public class UserReportCommand
    {
        /// <summary>
        /// An optional canvas that is made invisible while the report is open and fully visible
        /// again afterwards.
        /// </summary>
        public CanvasGroup callerCanvas;
    }
}
