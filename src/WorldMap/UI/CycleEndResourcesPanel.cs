/*
 * Each time the panel is enabled, fills one CycleEndCurrencySlot per meta currency in the
 * settings, in settings order. It reuses or creates slots by index and hides any slots left over
 * from a longer list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class CycleEndResourcesPanel : WorldMB
    {
        [SerializeField] List<CycleEndCurrencySlot> metaCurrenciesSlots;

        void OnEnable()
        {
            SetUpResources();
        }

        void SetUpResources()
        {
            var i = 0;
            foreach (var currency in MB.Settings.metaCurrencies)
                GetOrCreate(metaCurrenciesSlots, i++).SetUp(currency);

            HideRest(metaCurrenciesSlots, i);
        }

        void EditorSetUp()
        {
            EnsureArray(metaCurrenciesSlots, out metaCurrenciesSlots);
        }
    }
}
