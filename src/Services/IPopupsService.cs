/*
 * Declares popup tracking: callers report shown and closed popups, two observables carry shown and
 * hidden popups, and AnyPopupActive queries.
 */
using System;
using Rendania.View;
using Rendania.View.Popups;


namespace Rendania.Services {
	public interface IPopupsService : IService {
		IObservable<Popup> AnyPopupShown { get; }
		IObservable<Popup> AnyPopupHidden { get; }
		void PopupShown(Popup popup);
		void PopupClosed(Popup popup);
		bool AnyPopupActive();
	}
}
