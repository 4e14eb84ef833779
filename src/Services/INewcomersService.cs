/*
 * Handles newcomer groups. It announces their arrival and when they are picked, reports whether
 * any wait and the time to the next visit, lists the current groups, and picks one group.
 */
using Rendania.Model.State;
using System.Collections.Generic;
using UniRx;

namespace Rendania.Services
{
    public interface INewcomersService : IGameService, IService
    {
        Subject<Unit> OnNewcomersArrival { get; }
        Subject<Unit> OnNewcomersPicked { get; }

        void PickGroup(NewcomersGroup group);
        bool AreNewcomersWaitning();
        bool AnyNewcomersPicked();
        float GetTimeToNextVisit();
        List<NewcomersGroup> GetCurrentNewcomers();
        /// <summary>
        /// Pick options are addressed by int index.
        /// </summary>
        bool CanPickOption(int index);
        void DebugNewcomersArrival();
    }
}
