/*
 * When applied, walks the essential buildings recorded in the meta state's content. For each one
 * that was not essential from the start and is not listed in exceptions, it removes the building
 * from the essential set and locks it. Only OnApply is written here.
 */
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Lock Unlocked Essential Buildings" )]
    public class LockUnlockedEssentialBuildingsEffectModel : EffectModel
    {

        public override bool IsPerk => false;


        public BuildingModel[] exceptions;


        protected override void OnApply( EffectContextType contextType, int contextId )
        {
            foreach ( var building in SO.MetaStateService.Content.essentialBuildings )
            {
                // Each entry is resolved to its model through Settings.GetBuilding before the
                // checks below read it.
                var model = SO.Settings.GetBuilding( building );
                // Contains is the LINQ extension, so exceptions must not be null; an empty array
                // lets every non-initial entry be locked.
                if ( !model.initiallyEssential && !exceptions.Contains( model ) )
                {
                    Lock( model );
                }
            }
        }


        private void Lock( BuildingModel model )
        {
            // Drops the building from the essential list by Name, then locks the model itself.
            SO.GameContentService.RemoveFromEssential( model.Name );
            SO.GameContentService.Lock( model );
        }

        public override string GetAmountText() => "";
        protected override Sprite GetDefaultIcon() => null;
        protected override Color GetTypeColor() => GetDefaultColor();

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
