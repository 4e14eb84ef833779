/*
 * Uses the shared poll panel for newcomers: newcomers pick state, newcomers poll mode preference,
 * and numbered options.
 */
using Rendania.Services;
using Rendania.Services.Twitch;
using Rendania.Model;

namespace Rendania.View.HUD
{
  public class NewcomersPollPanel : BasePollPanel
  {
    protected override IPickState State => StateService.Newcomers;

    protected override TwitchPollMode GetPollMode() => MB.TwitchPrefsService.NewcomersPollMode.Value;
    protected override string[] GetOptions() => GetIndexesAsOptions();
  }
}
