/*
 * Shows one dismissible alert in sealed biomes while the seal game has a current plague effect.
 * Its title and description name that effect. The alert reads the effect name from saved seal
 * state each slow update. It is hidden when no effect is set. Clicking focuses the first seal
 * building, if there is one.
 */
using System.Linq;
using Rendania.Model;

namespace Rendania.Services.Monitors
{
    public class SealPlaguesMonitor : GameMonitor
    {
        private MonitorAlert current;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled() => true;

        protected override bool ShouldBeActive() => Serviceable.GameSealService.IsSealedBiome();

        protected override void OnSlowUpdate()
        {
            CheckForHiding();
            CheckForShowing();
        }


        void CheckForHiding()
        {
            if ( !IsShowing() )
                return;

            if ( ShouldHide() )
                HideAlert();
        }

        void CheckForShowing()
        {
            if ( IsShowing() )
                return;

            if ( !IsEnabled() )
                return;

            if ( ShouldShow() )
                ShowAlert( CreateAlert() );
        }

        /// <summary>
        /// Because hiding only tests whether any effect is set, a change from one effect to another
        /// leaves the existing alert, with its old text, on screen.
        /// </summary>
        bool ShouldHide() => !IsEnabled() || !ShouldShow();

        bool ShouldShow() => GetCurrentEffectName().IsNotNone();

        string GetCurrentEffectName() => Serviceable.StateService.SealGame.currentEffect;

        /// <summary>
        /// Looks the effect up in settings by the stored name. It is called only after ShouldShow
        /// confirmed the name is not none.
        /// </summary>
        EffectModel GetCurrentEffect() => Serviceable.Settings.GetEffect( GetCurrentEffectName() );

        void ShowAlert( MonitorAlert alert )
        {
            current = alert;
            AddAlert( alert );
        }

        void HideAlert()
        {
            RemoveAlert( current );
            current = null;
        }

        MonitorAlert CreateAlert()
        {
            return new MonitorAlert
            {
                severity = Config.sealPlagueSeverity,
                icon = Config.sealPlagueIcon,
                text = GetAlertText(),
                description = GetAlertDesc(),
                canBeDismissed = true,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        string GetAlertText() => GetText( Config.sealPlagueAlert.key, GetCurrentEffect().DisplayName );

        /// <summary>
        /// Fetches the effect twice, once for its name and once for its description, and fills them
        /// into the description template.
        /// </summary>
        string GetAlertDesc() => GetText( Config.sealPlagueDescription.key, GetCurrentEffect().DisplayName,
                                          GetCurrentEffect().Description );

        void OnAlertClicked( MonitorAlert alert )
        {
            if ( Serviceable.BuildingsService.Seals.Count == 0 )
                return;

            Serviceable.GameInputService.Focus( Serviceable.BuildingsService.Seals.Values.First() );
        }

        bool IsShowing() => current != null;
    }
}
