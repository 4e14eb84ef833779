/*
 * An IService that binds numbered input actions to building models, so a triggered shortcut yields
 * a building. The bindings can be set by index, read back as text, saved or reset.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using UnityEngine.InputSystem;

namespace Rendania.Services
{
  public interface IBuildingsShortcutsService : IService
  {
    int InputActionsAmount { get; }
    List<BuildingModel> PossibleBuildings { get; }
    
    bool HasShortcut(BuildingModel model);
    string GetShortcutText(BuildingModel model);
    void SetBuildingFor(int index, BuildingModel model);
    BuildingModel GetTriggeredShortcut();
    BuildingModel GetBuildingFor(int index);
    InputAction GetInputActionFor(int index);
    void Save();
    void Reset();
  }
}
