/*
 * Raises or lowers the hostility from one source, or blocks that source, for as long as the effect
 * is applied. OnApply and OnRemove mirror each other through SO.HostilityService. With block set,
 * they call BlockSource and then ReleaseSource, both keyed by the effect's Name. Otherwise they
 * call ChangeSource with change and then with -change, so the two cancel. The amount shown to the
 * player goes through GetChangeToDisplay.
 */
using Rendania.Buildings;
using Rendania.Model.State;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.Effects
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Hostility Source Change")]
    public class HostilitySourceChangeEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        /// <summary>
        /// Only a negative change, which lowers hostility, counts as positive.
        /// </summary>
        public override bool IsPositive => change < 0;
        protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());
        protected override string GetDescriptionInfo => "{0} - amount";


        public bool showAmount = true;
        public int change = 5;
        public bool block;
        public HostilitySource source;


        protected override void OnApply( EffectContextType contextType, int contextId )
        {
            if ( block )
            {
                // OnRemove passes the same Name to ReleaseSource, so the block and its release are
                // paired by that key.
                SO.HostilityService.BlockSource( source, Name );
            }
            else
            {
                SO.HostilityService.ChangeSource( source, change );
            }
        }

        protected override void OnRemove( EffectContextType contextType, int contextId )
        {
            if ( block )
            {
                SO.HostilityService.ReleaseSource( source, Name );
            }
            else
            {
                // Subtracts the raw change that OnApply added, not the difficulty-adjusted value
                // that the texts display.
                SO.HostilityService.ChangeSource( source, -change );
            }
        }

        /// <summary>
        /// Returns null when showAmount is off. Otherwise an adjusted 5 shows as "+5" and -3 as a
        /// hyphen then "3". The hyphen is written into the format, because a negative section
        /// prints no sign of its own.
        /// </summary>
        public override string GetAmountText() => showAmount
            ? $"{GetChangeToDisplay():+0;‑0;}"
            : null;

        /// <summary>
        /// Both sections print digits only, so the sign is dropped: 5 and -5 both give "5".
        /// </summary>
        public override string GetRawAmountText() => $"{GetChangeToDisplay():0;0;}";
        public override int GetIntAmount() => GetChangeToDisplay();
        protected override Sprite GetDefaultIcon() => overrideIcon;
        /// <summary>
        /// The true flag appears in this set only where IsPositive tests for a negative value.
        /// </summary>
        protected override Color GetTypeColor() => GetAmountColor( change, true );

        public override bool HasImpactOn( BuildingModel building ) => false;

        /// <summary>
        /// While SO.GameController is null, the configured change is shown as is; otherwise
        /// GetAmountForDifficulty converts it.
        /// </summary>
        private int GetChangeToDisplay() =>
            SO.GameController == null
                ? change
                : SO.HostilityService.GetAmountForDifficulty( change );

    }
}
