/*
 * Once the controller is ready, runs a per-frame check through RXService. In debug mode the
 * screenshot input calls MakeScreenshot. When a game controller exists, HideUI toggles the UI
 * flag, and Cancel toggles it back only while the UI is hidden. Every toggle passes the hidden
 * state to the recording tools.
 */
using System;
using UniRx;
using UnityEngine;

namespace Rendania.Tools
{
    public class ScreenshotMaker : GameMB
    {
        /// <summary>
        /// Applies only to the screenshot input; the UI-hiding checks always pass false.
        /// </summary>
        public bool ignoreInputLock;
        
        public string screenShotPrefix = "Screenshot";

        private bool isUIOn = true;

        private void Start()
        {
            CallWhenControllerReady(PrepareUpdate);
        }

        private void PrepareUpdate()
        {
            MB.RXService.EveryUpdate().Subscribe(_ => SelfUpdate()).AddTo(this);
        }

        private void SelfUpdate()
        {
            UpdateRegular();
            UpdateForGame();
        }

        private void UpdateRegular()
        {
            if (!IsDebugMode)
                return;

            if (InputService.WasTriggered(InputConfig.Screenshot, ignoreInputLock))
                MakeScreenshot();
        }

        private void UpdateForGame()
        {
            if (GameController == null)
                return;

            if (InputService.WasTriggered(InputConfig.HideUI, false))
                SwitchUI();

            // Cancel only restores the UI and never hides it.
            if (!isUIOn)
                if (InputService.WasTriggered(InputConfig.Cancel, false))
                    SwitchUI();
        }

        private void SwitchUI()
        {
            isUIOn = !isUIOn;
            Runtime.RecordingRuntimeTools.Rec(!isUIOn);
        }

        private void MakeScreenshot()
        {
        }
    }
}
