/*
 * Keeps remembered internal storage limits per building name in the meta gameplay state; loading
 * drops entries for buildings the settings no longer contain, and reads and writes only take
 * effect while the client preference to save storage limits is on.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using UniRx;

namespace Rendania.Services
{
    public class StorageLimitsService : GameService, IStorageLimitsService
    {
        Dictionary<string, int> Limits => Serviceable.MetaStateService.Gameplay.internalStoragesLimits;

        protected override UniTask OnLoading()
        {
            RemoveOldBuildings();
            return base.OnLoading();
        }

        private void RemoveOldBuildings()
        {
            // Keys are copied with ToList before removal, because removing from a dictionary while
            // enumerating its Keys throws.
            foreach (var building in Limits
                .Keys
                .Where(b => !Serviceable.Settings.ContainsBuilding(b))
                .ToList())
            {
                Limits.Remove(building);
            }
        }
        
        /// <summary>
        /// With the preference off, the new limit is not recorded at all.
        /// </summary>
        public void LimitChanged(string building, int limit)
        {
            if (!Serviceable.ClientPrefsService.SaveStoragesLimits.Value)
                return;
            
            Limits[building] = limit;
        }

        /// <summary>
        /// Returns -1 as "no stored default", both when the preference is off and when the building
        /// has no entry.
        /// </summary>
        public int GetDefaultLimit(string building)
        {
            return Serviceable.ClientPrefsService.SaveStoragesLimits.Value && Limits.ContainsKey(building)
                ? Limits[building]
                : -1;
        }
    }
}
