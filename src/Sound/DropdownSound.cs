/*
 * Plays the shared button sound whenever the dropdown's selected value changes.
 */
namespace Rendania.Sound
{
	using TMPro;
	using UnityEngine;

	[DisallowMultipleComponent]
	public class DropdownSound : MB
	{
		public TMP_Dropdown dropdown;

		public void Start()
		{
			dropdown.onValueChanged.AddListener(PlayButtonSound);
		}

		/// <summary>
		/// The new option index is ignored; every change sounds the same.
		/// </summary>
		void PlayButtonSound(int value)
		{
			MB.SoundsManager.PlayButtonSound();
		}

		void Reset()
		{
			this.EnsureComponent(dropdown, out dropdown);
		}
	}
}
