/*
 * Declares reporting a building's limit change and querying its default limit.
 */
namespace Rendania.Services {
	public interface IStorageLimitsService : IGameService {
		void LimitChanged( string building, int limit );
		int GetDefaultLimit( string building );
	}
}
