/*
 * Seeds the contracted seal list from the highest seal won, using the configured seal order. With
 * no win it contracts the first seal. After the last seal has been won, it contracts the last two.
 * Otherwise it contracts the highest won seal and the next one; for example, a highest seal at
 * index 2 adds indices 2 and 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.State;
using Rendania.WorldMap.Model;

namespace Rendania.Services
{
    public class InitialContractedSealsHelper : Serviceable
    {
        private List<string> Contracted => MetaStateService.Gameplay.contractedSeals;
        private string Highest => MetaStateService.Stats.highestWonSeal;

        public void AddInitialSealContracts()
        {
            if (Highest.IsNone())
            {
                AddFirstSeal();
                return;
            }

            if (Highest == Settings.worldSeals.Last().Name)
            {
                AddFinishedMetaSeals();
                return;
            }

            AddRegularSeals();
        }

        private void AddRegularSeals()
        {
            Contracted.Add(Highest);
            Contracted.Add(Settings.worldSeals[GetHighestIndex() + 1].Name);
        }

        private void AddFinishedMetaSeals()
        {
            Contracted.Add(Settings.worldSeals[GetHighestIndex() - 1].Name);
            Contracted.Add(Highest);
        }

        private void AddFirstSeal()
        {
            Contracted.Add(Settings.worldSeals.First().Name);
        }

        private int GetHighestIndex()
        {
            // FindIndex returns -1 when the stored name is not among the configured seals.
            return Array.FindIndex(Settings.worldSeals, s => s.Name == Highest);
        }
    }
}
