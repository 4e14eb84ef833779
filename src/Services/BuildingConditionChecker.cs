/*
 * Decides whether a building may be offered as a reputation reward. The building must be
 * meta-unlocked or obligatory for the biome, must be absent from the current game's buildings, and
 * must be accepted by FitnessService.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.WorldMap;
using S = Rendania.Services.Serviceable;

namespace Rendania.Services {
public class BuildingConditionChecker : Serviceable {

    public bool CanBePicked(BuildingModel building) {
        if (!MetaUnlocked(building)) return false;
        if (S.StateService.Content.buildings.Contains(building.Name)) return false;
        if (!FitnessService.Fits(building)) return false;

        return true;
    }

    private bool MetaUnlocked(BuildingModel building) {
        if (BiomeService.Blueprints.obligatoryBlueprints.Contains(building))
            return true;

        return S.MetaStateService.Content.buildings.Contains(building.Name);
    }

}

}
