/*
 * Registers institution buildings, and is told whenever a worker joins or leaves one.
 */
using Rendania.Buildings;

namespace Rendania.Services
{
    public interface IInstitutionsService : IGameService, IService
    {
        void Register(Institution institution);
        void Unregister(Institution institution);
        void WorkerJoined(Institution institution);
        void WorkerLeft(Institution institution);
    }
}
