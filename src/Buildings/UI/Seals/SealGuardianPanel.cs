/*
 * Fills one guardian slot per seal kit, pairing kit state i with kit level model i. Every
 * kit-completion event refreshes the slots so icons and highlights follow progress.
 */
using UniRx;
using UnityEngine;

namespace Rendania.Buildings.UI.Seals
{
	public class SealGuardianPanel : GameMB
	{
		[SerializeField]
		private SealGuardianPartSlot[] slots;

		private Seal seal;

		private void Start()
		{
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			GameSealService.OnKitCompleted.Subscribe(SetUpSlots).AddTo(this);
		}

		public void SetUp(Seal seal)
		{
			this.seal = seal;
			SetUpSlots();
		}

		private void SetUpSlots()
		{
			for (int i = 0; i < seal.state.kits.Length; i++)
			{
				// slots and seal.model.kitsLevels need at least as many entries as
				// seal.state.kits.
				slots[i].SetUp(seal, seal.state.kits[i], seal.model.kitsLevels[i]);
			}
		}
	}
}
