/*
 * Declares caravan choice checks: whether a poll exists, its pick state and per-index picks.
 */
using Rendania.Model;

namespace Rendania.Services.World
{
    public interface IWorldPollsService : IService
    {
        bool CanPickCaravan(int index);
        IPickState GetCaravanPickState();
        bool HavePollForCaravan();
    }
}
