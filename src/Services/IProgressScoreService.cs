/*
 * Declares a single query for an integer progress score.
 */
namespace Rendania.Services {
	public interface IProgressScoreService : IGameService {

		int GetScore();
	}
}
