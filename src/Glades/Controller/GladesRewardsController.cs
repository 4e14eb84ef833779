/*
 * Subscribes to glade reveals twice. Every reveal applies each reward effect named on the glade,
 * looked up in Settings. Only reveals of non-initial glades also play a sound chosen by the
 * glade's danger level.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Glades.Controller
{
    /// <summary>
    /// Fulfills rewards for revealed glades.
    /// </summary>
    public class GladesRewardsController : GameMB
    {
        private void Start()
        {
            GladesService.OnGladeRevealed
                .Subscribe(OnGladeRevealed)
                .AddTo(this);

            // Initial glades still receive their rewards through the first subscription, but they
            // play no reveal sound.
            GladesService.OnGladeRevealed
                .Where(GladesService.IsNotInitialGlade)
                .Subscribe(PlayGladeRevealedSound)
                .AddTo(this);
        }

        private void OnGladeRevealed(GladeState glade)
        {
            foreach (var reward in glade.rewards)
                RewardGranted(Settings.GetEffect(reward.name));
        }

        private void RewardGranted(EffectModel reward)
        {
            reward.Apply();
        }

        private void PlayGladeRevealedSound(GladeState state)
        {
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.GetSoundForGladeReveal(GladesService.GetDangerLevel(state)));
        }
    }
}
