/*
 * Shows or hides one decoration according to whether its serialized model is unlocked, checked
 * again on every SetUp call.
 */
using Rendania.WorldMap;
using Rendania.Narration.UI;

namespace Rendania.WorldMap.UI
{
	public class HomeDecoration : BaseHomeDecoration
	{
		[UnityEngine.SerializeField]
        private CapitalHomeDecorationModel model;

        public override void SetUp()
        {
            SetActive(IsUnlocked(model));
        }
	}
}
