/*
 * Limits how often sounds play through this instance, on unscaled time.
 */
namespace Rendania.Sound
{
	using Rendania.Model.Sound;
	using Rendania.Services;
	using UnityEngine;

	public class SoundCooldown : Serviceable
	{
		readonly float minInterval;

		/// <summary>
		/// Starts at float.MinValue, so the first call always plays.
		/// </summary>
		float lastPlay = float.MinValue;

		public SoundCooldown(float minInterval)
		{
			this.minInterval = minInterval;
		}

		public void Play(SoundModel sound)
		{
			// Example: with minInterval 0.5 and a play at 10.0, a call at 10.3 is dropped and a
			// call at 10.5 plays.
			if (Time.unscaledTime < lastPlay + minInterval)
			{
				return;
			}
			lastPlay = Time.unscaledTime;
			SoundsManager.PlaySoundEffect(sound);
		}
	}
}
