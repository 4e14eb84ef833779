/*
 * Keeps a fixed set of ten building shortcut slots, each holding a building name or null,
 * persisted as a JSON list in prefs. On loading, the saved list is read or created, padded or
 * trimmed to ten entries, and cleared of buildings the settings no longer know or forbid from
 * having shortcuts; then the shop-visible buildings eligible for shortcuts are gathered for
 * selection. Slot index i maps to input action BuildingShortcut i, which links slot contents to
 * the input bindings. Changes stay in memory until Save writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Services.Config;
using UnityEngine.Assertions;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

namespace Rendania.Services {
public class BuildingsShortcutsService : Service, IBuildingsShortcutsService {
    /// <summary>
    /// Slot index is the shortcut number; a null entry is an empty slot, and the same name may
    /// appear in more than one slot.
    /// </summary>
    List<string> prefs;

    public int InputActionsAmount => 10;
    public List<BuildingModel> PossibleBuildings { get; private set; }

    protected override UniTask OnLoading() {
        prefs = LoadPrefs();
        ValidatePrefs();
        SetUpPossibleBuildings();
        return base.OnLoading();
    }

    List<string> LoadPrefs() {
        if (!Serviceable.PrefsService.HasKey(Prefs.BuildingsKeybinds))
            return CreateNewPrefs();
        return JSON.FromJson<List<string>>(Serviceable.PrefsService.GetString(Prefs.BuildingsKeybinds, ""));
    }

    List<string> CreateNewPrefs() =>
        new string[InputActionsAmount].ToList();

    void ValidatePrefs() {
        ValidateAmount();
        ValidateBuildings();
    }

    /// <summary>
    /// Makes the saved list exactly InputActionsAmount long: a saved list of 7 gets three null
    /// slots appended, while one of 12 loses indices 11 then 10 as i counts down from 12 to 11.
    /// </summary>
    void ValidateAmount() {
        for (var i = prefs.Count; i < InputActionsAmount; i++)
            prefs.Add(null);
        for (var i = prefs.Count; i > InputActionsAmount; i--)
            prefs.RemoveAt(i - 1);
    }

    void ValidateBuildings() {
        for (var i = 0; i < prefs.Count; i++) {
            if (ShouldBuildingBeRemoved(prefs[i]))
                prefs[i] = null;
        }
    }

    /// <summary>
    /// Names for which IsNone holds are left as they are; only named slots are checked against the
    /// settings.
    /// </summary>
    bool ShouldBuildingBeRemoved(string name) {
        if (name.IsNone())
            return false;
        if (!Serviceable.Settings.ContainsBuilding(name))
            return true;
        return !Serviceable.Settings.GetBuilding(name).canHaveShortcut;
    }

    /// <summary>
    /// Sorted by category order first and the building's own Order second, giving the list offered
    /// for assignment.
    /// </summary>
    void SetUpPossibleBuildings() {
        PossibleBuildings = Serviceable.Settings.Buildings
            .Where(b => b.canHaveShortcut && b.isInShop)
            .OrderBy(b => b.category.order)
            .ThenBy(b => b.Order)
            .ToList();
    }

    public bool HasShortcut(BuildingModel model) =>
        prefs.Any(b => b == model.Name);

    /// <summary>
    /// Callers must check HasShortcut first: for an unassigned building IndexOf gives -1 and
    /// GetInputActionFor throws. With a duplicate name the first slot's binding is shown.
    /// </summary>
    public string GetShortcutText(BuildingModel model) {
        if (DebugModes.Assertions)
            Assert.IsTrue(HasShortcut(model), "No shortcut for building " + model.Name);
        return Serviceable.InputService.GetBindingsName(GetInputActionFor(prefs.IndexOf(model.Name)));
    }

    /// <summary>
    /// Passing null clears the slot; existing assignments of the same building elsewhere are left
    /// untouched.
    /// </summary>
    public void SetBuildingFor(int index, BuildingModel model) {
        if (DebugModes.Assertions)
            Assert.IsTrue(prefs.HasIndex(index), $"No building shortcut has index {index}");
        prefs[index] = model == null
            ? null
            : model.Name;
    }

    /// <summary>
    /// Slots are scanned from 0, so if several shortcuts fire in the same frame the lowest index
    /// wins.
    /// </summary>
    public BuildingModel GetTriggeredShortcut() {
        for (var i = 0; i < InputActionsAmount; i++) {
            if (prefs[i].IsNotNone() && Serviceable.InputService.WasTriggered(GetInputActionFor(i), false))
                return Serviceable.Settings.GetBuilding(prefs[i]);
        }
        return null;
    }

    public BuildingModel GetBuildingFor(int index) {
        if (DebugModes.Assertions)
            Assert.IsTrue(prefs.HasIndex(index), $"No building shortcut has index {index}");
        if (!prefs[index].IsNone())
            return Serviceable.Settings.GetBuilding(prefs[index]);
        return null;
    }

    public InputAction GetInputActionFor(int index) {
        switch (index) {
            case 0: return Serviceable.InputConfig.BuildingShortcut0;
            case 1: return Serviceable.InputConfig.BuildingShortcut1;
            case 2: return Serviceable.InputConfig.BuildingShortcut2;
            case 3: return Serviceable.InputConfig.BuildingShortcut3;
            case 4: return Serviceable.InputConfig.BuildingShortcut4;
            case 5: return Serviceable.InputConfig.BuildingShortcut5;
            case 6: return Serviceable.InputConfig.BuildingShortcut6;
            case 7: return Serviceable.InputConfig.BuildingShortcut7;
            case 8: return Serviceable.InputConfig.BuildingShortcut8;
            case 9: return Serviceable.InputConfig.BuildingShortcut9;
            default: throw new ArgumentOutOfRangeException($"No building shortcut action with index {index}");
        }
    }

    public void Save() =>
        Serviceable.PrefsService.SetString(Prefs.BuildingsKeybinds, JSON.ToJson(prefs));

    /// <summary>
    /// Replaces every slot with null in memory only; the stored prefs keep the old list until Save
    /// is called.
    /// </summary>
    public void Reset() =>
        prefs = CreateNewPrefs();
}
}
