/*
 * Shows the resources-conditions tooltip while the pointer is over this element, anchored to the
 * trigger's rect and using any TooltipSettingsOverride on the same object. The image is shown only
 * when no tutorial is running in the current biome, and this is checked again each time the object
 * is enabled.
 */
using Rendania.View.HUD.Conditions;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class ResourcesConditionsTooltipTrigger : GameMB
    {
        [SerializeField] Image image;
        [SerializeField] UI.TooltipTrigger trigger;

        void Start() => StartTriggers();

        private void OnEnable() => image.enabled = !MB.TutorialService.IsAnyTutorial(GameMB.Biome);

        void StartTriggers()
        {
            trigger.AddCallbacks(
                ShowConditionsTooltip,
                HideConditionsTooltip
            );
        }

        void ShowConditionsTooltip()
        {
            MB.TooltipsService.Get<ResourcesConditionsTooltip>()
                .Show(trigger.GetRectTransform(), GetComponent<TooltipSettingsOverride>()?.settings);
        }

        void HideConditionsTooltip()
        {
            MB.TooltipsService.Get<ResourcesConditionsTooltip>()
                .Hide(trigger.GetRectTransform());
        }

        void EditorSetUp()
        {
            this.EnsureComponent(trigger, out trigger);
            this.EnsureComponent(image, out image);
        }
    }
}
