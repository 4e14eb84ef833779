/*
 * Asset configuration for storage buildings: hauling range (default 26), cyst count, prefab,
 * profession and workplaces. It reports itself as a production building without production
 * storage, and its workplace count is the length of the workplace array.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings {
[CreateAssetMenu(menuName = "Building/Storage")]
public class StorageModel : UpgradableBuildingModel {
    const string CategoryStorage = "Storage";

    [Header("Hauling")] public float maxWorkingDistance = 26;
    public int                       cystsAmount;

    public Storage          prefab;
    public ProfessionModel  profession;
    public WorkplaceModel[] workplaces;

    public override Building          Prefab                 => prefab;
    public override ProfessionModel   Profession             => profession;
    public override bool              IsProductionBuilding   => true;
    public override bool              HasProductionStorage   => false;
    public override int               WorkplacesCount        => workplaces.Length;

    public void AddWorkplace() {
      // ForceAdd builds the array with one new default workplace appended, and the field is
      // replaced by it.
      workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
    }
}
}
