/*
 * Keeps at most one set element visible, chosen by SetUp from the unlocked models.
 */
using Rendania.WorldMap;
using Rendania.Narration.UI;

namespace Rendania.WorldMap.UI
{
	public class HomeDecorationSet : BaseHomeDecoration
	{
		[UnityEngine.SerializeField]
        private HomeDecorationSetElement[] elements;

        public override void SetUp()
        {
            foreach (var element in elements)
            {
                element.Deactivate();
            }
            
            // Scanning from the end means later entries win: with elements 0 and 2 unlocked only 2
            // shows, and with none unlocked all stay hidden.
            for (int i = elements.Length - 1; i >= 0; i--)
            {
                if (IsUnlocked(elements[i].model))
                {
                    elements[i].Activate();
                    return;
                }
            }
        }

        private void EditorSetUp()
        {
            this.EnsureArray(ref elements);
        }
	}
}
