/*
 * Holds an extractor type's data as a Unity asset: its profession, its workplaces, the amount of
 * water made per cycle and the cycle time. It has no production storage, so output goes straight
 * to main storage.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Extractor")]
    public class ExtractorModel : UpgradableBuildingModel
    {
        private const string CategoryExtractor = "Extractor";
        
        public ProfessionModel profession;
        public WorkplaceModel[] workplaces;
        public Extractor prefab;
        public int producedAmount = 5;
        public float productionTime = 20f;
        public int baseTankCapacity = 50;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        public override bool IsProductionBuilding => true;
        public override bool HasProductionStorage => false;
        public override int WorkplacesCount => workplaces.Length;
        public override string Description => description.Text;
        
        /// <summary>
        /// Replaces the workplaces array with the result of ForceAdd, adding a freshly created
        /// workplace. ExtractorState sizes its arrays from this length.
        /// </summary>
        public void AddWorkplace()
        {
            this.workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
        }
    }
}
