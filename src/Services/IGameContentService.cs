/*
 * Declares the service that controls which buildings can be built. Unlock and Lock take a
 * BuildingModel, IsUnlocked queries one, and unlock and replacement events go out on subjects.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using UniRx;

namespace Rendania.Services
{
    public interface IGameContentService : IGameService, IService
    {
        Subject<BuildingModel> OnBuildingUnlocked { get; }
        Subject<BuildingModel> OnBuildingReplecing { get; }

        /** The current complete set of building that are open for construction */
        ReactiveProperty<List<BuildingModel>> Buildings { get; }
        List<BuildingModel> NewBuildings { get; }
    
        void Unlock(BuildingModel building);
        void Lock(BuildingModel building);
        bool IsUnlocked(BuildingModel building);
        /// <summary>
        /// IsEssential accepts either a model or a name string, while RemoveFromEssential takes
        /// only the name.
        /// </summary>
        bool IsEssential(BuildingModel building);
        bool IsEssential(string building);
        void RemoveFromEssential(string building);
    }
}
