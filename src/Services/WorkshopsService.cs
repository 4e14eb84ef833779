/*
 * Manages per-good global production limits for workshops at two levels: limits of the current
 * game state and a meta copy that outlives a single game. On loading, meta entries for goods
 * missing from the settings are dropped, and for a new, not loaded game the meta limits are
 * applied automatically if the client preference allows. SaveLimits copies current limits into the
 * meta copy, and LoadLimits copies them back and makes every workshop, including ones still under
 * construction, refresh its limits.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Services.Config;

namespace Rendania.Services {
public class WorkshopsService : GameService, IWorkshopsService {
    Dictionary<string, int> Limits => Serviceable.StateService.Buildings.workshopsGlobalLimits;
    Dictionary<string, int> MetaLimits => Serviceable.MetaStateService.Gameplay.workshopsGlobalLimits;

    protected override IService[] GetDependencies() =>
        new IService[] {Serviceable.StateService,};

    protected override UniTask OnLoading() {
        ValidateSavedLimits();
        TryToAutoLoadLimits();
        return base.OnLoading();
    }

    /// <summary>
    /// Rebuilds the meta dictionary rather than removing entries in place, keeping only keys the
    /// settings recognise as goods.
    /// </summary>
    void ValidateSavedLimits() {
        Serviceable.MetaStateService.Gameplay.workshopsGlobalLimits =
            MetaLimits
               .Where(ml => Serviceable.Settings.ContainsGood(ml.Key))
               .ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    /// <summary>
    /// A loaded game keeps its own saved limits, so meta limits are only applied when a game was
    /// not loaded.
    /// </summary>
    void TryToAutoLoadLimits() {
        if (Serviceable.WasLoaded)
            return;
        if (!Serviceable.ClientPrefsService.AutoLoadLimits.Value)
            return;
        LoadLimits();
    }

    public int GetGlobalLimitFor(WorkshopRecipeModel model) =>
        GetGlobalLimitFor(model.GetProducedGood());

    /// <summary>
    /// A good with no entry reports 0.
    /// </summary>
    public int GetGlobalLimitFor(string goodName) {
        if (!Limits.ContainsKey(goodName))
            return 0;
        return Limits[goodName];
    }

    public void SetGlobalLimitFor(string goodModel, int limit) =>
        Limits[goodModel] = limit;

    /// <summary>
    /// Merges rather than replaces: goods present only in the meta copy keep their stored values.
    /// </summary>
    public void SaveLimits() {
        foreach (var (key, value) in Limits)
            MetaLimits[key] = value;
    }

    /// <summary>
    /// Workshops cache their limits, so after overwriting the values each finished workshop and
    /// each construction that is a Workshop must refresh to pick them up.
    /// </summary>
    public void LoadLimits() {
        foreach (var (key, value) in MetaLimits)
            SetGlobalLimitFor(key, value);
        foreach (var workshop in Serviceable.BuildingsService.Workshops.Values)
            workshop.RefreshLimits();
        foreach (var con in Serviceable.BuildingsService.Constructions.Values) {
            if (con is not Workshop ws)
                continue;
            ws.RefreshLimits();
        }
    }
}
}
