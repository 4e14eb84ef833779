/*
 * One tab of a building panel. A click reports the tab to the callback given in SetUp. Pick and
 * Unpick tween the content's height to the configured picked or unpicked value and lock or release
 * each ActivationLock in toEnable. SetUp locks the content without changing its height.
 */
using DG.Tweening;
using Rendania.Services.UI;
using Rendania.View;
using Rendania.View.HUD.Tutorial;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class BuildingPanelTab : GameMB
    {
        [SerializeField] private RectTransform content;
        [SerializeField] private Button button;
        [SerializeField] private float animDuration = 1;
        [SerializeField] private Ease easing = Ease.OutBack;

        [Header("Manual Refs")]
        [SerializeField] private ActivationLock[] toEnable;

        [Header("Anim Settings")]
        [SerializeField] private float pickedHeight;
        [SerializeField] private float unpickedHeight;

        private Action<BuildingPanelTab> callback;
        
        private void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(Action<BuildingPanelTab> callback)
        {
            this.callback = callback;
            // Starts unpicked: the locks are applied at once, and height changes happen only
            // through Pick and Unpick.
            SwitchContent(false);
            SetActive(true);
        }

        public void Pick()
        {
            // Tweens only the height. The width is kept, and animDuration and easing control the
            // motion.
            content.DOSizeDelta(new(content.sizeDelta.x, pickedHeight), animDuration).SetEase(easing);
            SwitchContent(true);
        }

        public void Unpick()
        {
            content.DOSizeDelta(new(content.sizeDelta.x, unpickedHeight), animDuration).SetEase(easing);
            SwitchContent(false);
        }

        private void SwitchContent(bool isPicked)
        {
            foreach (var activationLock in toEnable)
            {
                // Each lock is set when the tab is unpicked and released when it is picked.
                activationLock.SwitchLock(this, !isPicked);
            }
        }

        private void OnClick()
        {
            // SetUp must have stored a callback before the first click. The tab passes itself so
            // the owner knows which tab was chosen.
            callback.Invoke(this);
        }

        /// <summary>
        /// Runs the same path as a real click, so the owner's callback decides what happens.
        /// </summary>
        public void ForceClick()
        {
            OnClick();
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(content, out content, "Content");
            this.EnsureComponent(button, out button);
        }
    }
}
