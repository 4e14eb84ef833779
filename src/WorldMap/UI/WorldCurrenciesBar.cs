/*
 * Shows the player's amount of each meta currency, filling the slots once the map is ready and
 * then on a 0.1 interval filtered by WhenActive for this object. Each refresh builds a new
 * MetaCurrency from the settings entry's name and the current amount and passes it to a reused
 * slot by index, hiding any extra slots.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class WorldCurrenciesBar : WorldMB
    {
        [SerializeField] List<MetaCurrencySlot> slots;

        void Start()
        {
            CallWhenMapReady(SetUp);
        }

        void SetUp()
        {
            UpdateSlots();

            MB.RXService.Interval(0.1f, true)
                .WhenActive(this)
                .Subscribe(_ => UpdateSlots())
                .AddTo(this);
        }

        void UpdateSlots()
        {
            var i = 0;
            foreach (var currency in MB.Settings.metaCurrencies)
                GetOrCreate(slots, i++).SetUp(new(currency.Name, MB.MetaEconomyService.GetAmount(currency)));

            HideRest(slots, i);
        }

        void EditorSetUp()
        {
            EnsureArray(slots, out slots);
        }
    }
}
