/*
 * Base result-screen slot. When shown, it sets its icon and text, plays the unlock sound chosen by
 * GetSound, restarts its unlock particles, moves itself last and activates. The Show overloads
 * chain down to the parameterless Show, so every path plays the sound and particles. Subclasses
 * change the sound by overriding GetSound.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Sound;
using Rendania.Model.State;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Result
{
	public class ProgressionSlot : GameMB
	{
		[SerializeField] Image icon;
		[SerializeField] TMP_Text amountText;
		[SerializeField] ParticleSystem[] unlockParticles;

		public void Show(Sprite sprite, string text)
		{
			SetUpIcon(sprite);
			// The icon is set before the text and effects, so the slot never appears with a stale
			// sprite.
			Show(text);
		}

		public void Show(string text)
		{
			SetUpText(text);
			Show();
		}

		public void Show()
		{
			PlayUnlockSound();
			PlayParticle();
			SetAsLast();
			SetActive(true);

		}

		void SetUpIcon(Sprite sprite)
		{
			icon.sprite = sprite;
		}

		void SetUpText(string text)
		{
			amountText.text = text;
			// A null text hides the amount label, while an empty string keeps it visible.
			amountText.SetActive(text != null);
		}

		void PlayParticle()
		{
			foreach (ParticleSystem particle in unlockParticles)
			{
				// Clearing before Play restarts each particle system from empty, so showing the
				// slot again doesn't stack on old particles.
				particle.Clear();
				particle.Play();
			}
		}

		void PlayUnlockSound()
		{
			SoundsManager.PlaySoundEffect(GetSound());
		}

		/// <summary>
		/// The default is the meta-reward unlock sound; the goal slot overrides it.
		/// </summary>
		protected virtual SoundModel GetSound()
		{
			return MB.Sounds.MetaRewardUnlock;
		}

		#region Editor

		private void EdtorSetUp()
		{
			this.EnsureComponent(icon, out icon, path: "Icon");
			this.EnsureComponent(amountText, out amountText, path: "Amount");
			this.EnsureArray(unlockParticles, out unlockParticles, path: "UnlockParticle");

		}

		#endregion
	}

}
