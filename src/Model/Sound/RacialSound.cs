/*
 * Chooses a race's reaction sound from its current resolve. A negative rounded resolve picks the
 * negative sound, a race that is a reputation source picks the positive one, and anything else
 * gets the neutral one.
 */
using UnityEngine;

namespace Rendania.Model.Sound
{
    [CreateAssetMenu(menuName = "Sounds/Race Sound To Drag")]
    public class RacialSound : SO
    {
        public const float NegativeTreshold = 0.33f;
        public const float NeutralTreshold = 0.66f;
        
        [SerializeField] RaceModel race;
        [SerializeField] SoundRef positiveSound;
        [SerializeField] SoundRef neutralSound;
        [SerializeField] SoundRef negativeSound;

        /// <summary>
        /// Returns null when the chosen sound reference is unassigned.
        /// </summary>
        public SoundModel GetSound() => GetSoundForResolve()?.GetNext();

        public SoundRef GetSoundRef() => GetSoundForResolve();

        SoundRef GetSoundForResolve()
        {
            // Checked first, so a race with negative resolve plays the negative sound even if it
            // is a reputation source.
            if (ResolveService.GetRoundedResolveFor(race.Name) < 0)
            {
                return negativeSound;
            }
            
            if (ResolveService.IsRaceReputationSource(race.Name))
            {
                return positiveSound;
            }
            
            return neutralSound;
        }
    }
}
