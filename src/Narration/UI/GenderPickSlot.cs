/*
 * A clickable slot that reports its inspector-set gender value to whatever callback SetUp last
 * supplied.
 */
using System;
using Rendania.View;
using UnityEngine.UI;

namespace Rendania.Narration.UI
{
	public class GenderPickSlot : MB
	{
		[UnityEngine.SerializeField]
        private int gender;

        [UnityEngine.SerializeField]
        private Button button;

        private Action<int> callback;

        private void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(Action<int> callback)
        {
            this.callback = callback;
        }

        private void OnClick()
        {
            // SetUp must run before the first click; with no callback set this call throws.
            callback(gender);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref button);
        }
	}
}
