using Rendania.Model;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Relics
{
    /// <summary>
    /// Shows one effect in a slot framed by exactly one of two frames: the active frame when
    /// isActive is true, the idle frame otherwise.
    /// </summary>
    public class RelicWorkingEffectSlot : GameMB
    {
        [SerializeField] Image idleFrame;
        [SerializeField] Image activeFrame;

        [SerializeField] EffectSlot effectSlot;

        public void SetUp(EffectModel effect, bool isActive)
        {
            effectSlot.SetUp(effect);
            // The two frames always take opposite states, so at no point are both or neither
            // shown.
            idleFrame.SetActive(!isActive);
            activeFrame.SetActive(isActive);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(effectSlot, out effectSlot);
            this.EnsureComponent(idleFrame, out idleFrame, "IdleFrame");
            this.EnsureComponent(activeFrame, out activeFrame, "ActiveFrame");
        }
    }
}
