/*
 * Loading overlay that spins a throbber, plays the loading sound each time it is enabled and can
 * cycle random tips. Its visibility follows the lock state through ValidateLock. The throbber
 * tween is built once in Awake, restarted on enable and paused on disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UniRx;
using Rendania.Model;

namespace Rendania.View.Loading
{
    public class LoadingScreen : LockableMB
    {
        [SerializeField] RectTransform throbber;
        [SerializeField] float throbberSpeed;
        [SerializeField] Ease throbberEasing;
        [SerializeField] TMP_Text tipText;
        IDisposable tipRoutine;
        List<Tween> tweens = new List<Tween>();
        
        void Awake()
        {
            AnimateThrobber();
        }

        void OnEnable()
        {
            PlaySound();

            foreach(var tween in tweens)
                tween.Restart();
        }

        void AnimateThrobber()
        {
            // Each loop adds -360 degrees on the local axis, so one turn takes 1 / throbberSpeed
            // seconds; a speed of 2 gives 0.5 s. SetUpdate(true) ignores time scale, and -1 loops
            // forever.
            tweens.Add(
                throbber.DORotate(new Vector3(0, 0, -360), 1 / throbberSpeed, RotateMode.LocalAxisAdd)
                    .SetLoops(-1)
                    .SetUpdate(true)
                    .SetEase(throbberEasing));

        }

        void OnDisable()
        {
            foreach(var tween in tweens)
                tween.Pause();
        }

        protected override void ValidateLock()
        {
            SetActive(IsLocked());
        }

        void PlaySound()
        {
            MB.SoundsManager.PlaySoundEffect(Sounds.LoadingSound);
        }

        public void ShowTips()
        {
            // Does nothing if tips are already cycling or texts are not loaded. Otherwise it shows
            // a tip at once and then a new one every interval.
            if(tipRoutine != null)
                return;

            if(!MB.TextsService.Loaded)
                return;
            
            tipRoutine = MB.RXService.Interval(MB.Settings.tipsConfig.interval, ignoreTimeScale: true)
                .Subscribe(_ => ShowTip())
                .AddTo(this);
            
            ShowTip();
        }

        public void HideTips()
        {
            // If texts are not loaded, it returns before disposing, so the tip routine keeps
            // running.
            if(tipRoutine == null)
                return;
            
            if(!MB.TextsService.Loaded)
                return;
            
            tipText.text = GetText(Texts.Loading);
            tipRoutine.Dispose();
            tipRoutine = null;
        }

        void ShowTip()
        {
            tipText.SetText(MB.Settings.tipsConfig.tips.RandomElement());
        }
    }
}
