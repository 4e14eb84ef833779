/*
 * Turns two clicks of the wrapped Button, within 0.2 seconds of unscaled time, into one
 * OnDoubleClick event.
 */
using System;
using DG.Tweening;
using Rendania;
using Rendania.Controller;
using Rendania.Services;
using Rendania.View;
using Rendania.View.Grid;
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Rendania.WorldMap;
using Animator = UnityEngine.Animator;

namespace Rendania
{
    public class DoubleClickButton : MB
    {
        [SerializeField] Button button;

        Subject<Unit> doubleClickSubject = new Subject<Unit>();
        public IObservable<Unit> OnDoubleClick => doubleClickSubject;

        float lastClick;

        void Start()
        {
            button.onClick.AsObservable().Subscribe(OnClick).AddTo(this);
        }

        void OnClick()
        {
            // Example: clicks at 5.00 and 5.15 emit. lastClick then resets to 0, so a third click
            // at 5.25 starts a new pair instead of firing again. The lastClick > 0 check keeps the
            // very first click from counting.
            if (lastClick > 0 && Time.unscaledTime - lastClick < 0.2f)
            {
                doubleClickSubject.OnNext(Unit.Default);
                lastClick = 0;
            }
            else
            {
                lastClick = Time.unscaledTime;
            }
        }

        void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, filling button
            // from the same object.
            button = GetComponent<Button>();
        }
    }
}
