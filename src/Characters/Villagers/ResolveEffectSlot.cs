/*
 * Draws one resolve effect for a villager and hovers a tooltip that is shared with other slots.
 * SetUp stores the villager, the effect and the tooltip. It then caches whether the villager is
 * impacted and by how much, draws the icon and counter from that cache, and activates the slot.
 * Effects that do not impact the villager are drawn greyscale with an empty counter. The
 * showingTooltip flag lets OnDisable hide only a tooltip this slot actually opened.
 */
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Rendania.Characters.Villagers
{
    public class ResolveEffectSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text counter;

        private Villager villager;
        private ResolveEffectModel effect;
        private ResolveEffectTooltip tooltip;

        private bool showingTooltip;
        private bool isImpacted;
        private int impact;


        public void SetUp(Villager villager, ResolveEffectModel effect, ResolveEffectTooltip tooltip)
        {
            this.villager = villager;
            this.effect = effect;
            this.tooltip = tooltip;

            SetUpData();
            SetUpIcon();
            SetUpCounter();
            SetActive(true);
        }


        private void SetUpData()
        {
            // Both values are cached here, so they only change when SetUp runs again.
            isImpacted = villager.IsImpactedBy(effect);
            impact = villager.GetResolveImpact(effect);
        }


        private void SetUpIcon()
        {
            icon.sprite = effect.icon;
            icon.material = GetMaterial();
        }


        private void SetUpCounter()
        {
            // Effects that do not impact the villager get an empty counter rather than a zero.
            counter.text = isImpacted ? RichTextService.GetFormatedCounter(impact) : "";
        }


        private Material GetMaterial()
        {

            if (isImpacted)
            {
                // With a null material the Image falls back to its default material, so impacted
                // effects show in full color.
                return null;
            }
            else
            {
                return Prefabs.UIGreyscaleMaterial;
            }
        }


    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltip();
    }


    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        HideTooltip();
    }


    void ShowTooltip()
    {
        showingTooltip = true;
        tooltip.Show(RectTransform, villager, effect);
    }


    void HideTooltip()
    {
        // Passing the effect lets the shared tooltip ignore this call if another slot has since
        // replaced its content.
        tooltip.Hide(effect);
        showingTooltip = false;
    }


    void OnDisable()
    {
        // The flag check prevents a disabled slot from closing a tooltip it never opened.
        if (showingTooltip) HideTooltip();
    }


    protected void EditorSetUp()
    {
        EnsureComponent(icon, out icon, "Icon");
        EnsureComponent(counter, out counter, "Counter");
    }
}
}
