/*
 * Republishes Unity pointer enter and exit events as observables so several listeners can react to
 * hovering over one object.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.UI
{
    public class TooltipTrigger: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private readonly Subject<PointerEventData> pointerEnterSubject = new Subject<PointerEventData>();
        private readonly Subject<PointerEventData> pointerExitSubject = new Subject<PointerEventData>();

        /// <summary>
        /// Interface methods are implemented explicitly so they don't clash with these observable
        /// properties of the same names.
        /// </summary>
        public IObservable<PointerEventData> OnPointerEnter => pointerEnterSubject;
        public IObservable<PointerEventData> OnPointerExit => pointerExitSubject;

        public void AddCallbacks(Action onPointerEnter, Action onPointerExit)
        {
            // Both subscriptions are tied to this component and end when it is destroyed.
            OnPointerEnter.Subscribe(onPointerEnter).AddTo(this);
            OnPointerExit.Subscribe(onPointerExit).AddTo(this);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // Each event is pushed synchronously to every current subscriber.
            pointerEnterSubject.OnNext(eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            pointerExitSubject.OnNext(eventData);
        }
    }
}
