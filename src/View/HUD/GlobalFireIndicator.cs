/*
 * Draws one fire bar for all hearths each frame. The fill is the average remaining burn share
 * across hearths, and both bar images take the enabled or the disabled material. With no hearths
 * the bar is left as it was.
 */
using System.Linq;
using Rendania.Buildings;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Rendania.View.HUD
{
    public class GlobalFireIndicator : GameMB
    {
        [SerializeField] Image fireBar;
        [SerializeField] Image fireBarBg;

        [SerializeField] Material enabledMaterial;
        [SerializeField] Material disabledMaterial;

        void Update()
        {
            if (BuildingsService.Hearths.Count == 0)
                return;

            UpdateMaterials();
            UpdateEBar();
        }

        void UpdateMaterials()
        {
            var hearths = BuildingsService.Hearths.Values;
            // Only the first hearth in the dictionary decides which material both images use.
            SetMaterials(hearths.First().state.isUsingFire ? enabledMaterial : disabledMaterial);
        }

        void UpdateEBar()
        {
            // Each hearth contributes burningTimeLeft divided by maxBurningTime. Shares of 0.5 and
            // 1 average to a fill of 0.75.
            fireBar.fillAmount = BuildingsService.Hearths.Values.Average(h => h.state.burningTimeLeft / h.model.maxBurningTime);
        }

        void SetMaterials(Material material)
        {
            fireBar.material = material;
            fireBarBg.material = material;
        }


        void EditorSetUp()
        {
            this.EnsureComponent(fireBar, out fireBar, "Mask/ProgressImage");
            this.EnsureComponent(fireBarBg, out fireBarBg, "Mask/BG");
        }
    }
}
