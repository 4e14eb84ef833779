/*
 * Holds hearth settings for each fuel, keyed by fuel name: whether the fuel may be burned and its
 * priority.
 */
using UnityEngine;

namespace Rendania.Services
{
    public interface IHearthService : IGameService, IService
    {
        bool CanBeBurned(string fuelName);
        void SetCanBeBurned(string fuelName, bool canBeBurned);
        int GetPriority(string fuelName);
        void SetPriority(string fuelName, int prio);
    }
}
