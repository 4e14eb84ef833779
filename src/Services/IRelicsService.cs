/*
 * Declares relic highlighting: Subjects for highlight requests and releases, and a lookup of the
 * glade object for a request.
 */
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Services {
	public interface IRelicsService : IGameService {
		Subject<RelicsHighlightRequest> OnRelicsHighlightRequested { get; }
		Subject<RelicsHighlightRequest> OnRelicsHighlightReleased  { get; }
		GladeObjectState FindRelicFor( RelicsHighlightRequest request );
	}
}
