/*
 * Switches a worker icon between its normal look, with no material override, and the shared
 * greyscale UI material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class InstitutionEffectWorkerSlot : GameMB
    {
        [SerializeField] Image icon;

        public void UpdateIcon(bool isOn)
        {
            icon.material = isOn
                ? null
                : MB.Prefabs.UIGreyscaleMaterial;
        }
        
        private void EditorSetUp()
        {
            EnsureComponent(icon, out icon, "Icon");
        }
    }
}
