/*
 * Keeps the open popups in a most-recent-first list and repeats each show and close on two UniRx
 * subjects. Views report popups through PopupShown and PopupClosed. Other code can subscribe to
 * AnyPopupShown or AnyPopupHidden, or poll AnyPopupActive. When the controller starts loading a
 * scene, the list is emptied without emitting hidden events for the popups it drops.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine.Assertions;

namespace Rendania.Services {
    using View = Rendania.View.Popups;

    public class PopupsService : Service, IPopupsService {

        public IObservable<View.Popup> AnyPopupShown => anyPopupShownSubject;
        public IObservable<View.Popup> AnyPopupHidden => anyPopupHiddenSubject;

        readonly List<View.Popup> activePopups = new(5);
        readonly Subject<View.Popup> anyPopupShownSubject = new();
        readonly Subject<View.Popup> anyPopupHiddenSubject = new();

        protected override UniTask OnLoading() {
            Controller.OnSceneLoadingStarted.Subscribe(OnSceneLoadingStarted).AddTo(destroyDisposables);
            return base.OnLoading();
        }

        void OnSceneLoadingStarted() {
            activePopups.Clear();
        }

        public void PopupShown(View.Popup popup) {
            Log.Info($"[POP] Show {popup.GetType().Name}");
            if (activePopups.Contains(popup)) {
                activePopups.Remove(popup);
            }
            // Removing first and then inserting at index 0 keeps each popup in the list at most
            // once, and moves a popup shown again to the front.
            activePopups.Insert(0, popup);
            anyPopupShownSubject.OnNext(popup);
        }

        public void PopupClosed(View.Popup popup) {
            Log.Info($"[POP] Hide {popup.GetType().Name}");
            activePopups.Remove(popup);
            anyPopupHiddenSubject.OnNext(popup);
        }

        public bool AnyPopupActive() {
            return activePopups.Count > 0;
        }

    }

}
