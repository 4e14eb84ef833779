/*
 * Sums the progress score of every building model held by the buildings service.
 */
using System.Linq;

namespace Rendania.Services
{
    public class ProgressScoreService : GameService, IProgressScoreService
    {
        public int GetScore() => Serviceable.BuildingsService.Buildings.Values.Sum(b => b.BuildingModel.progressScore);
    }
}
