/*
 * Slot showing one villager perk icon that, while hovered, displays the shared model tooltip with
 * the perk's name, description and icon. The showingTooltip flag records an open tooltip, so
 * OnDisable closes it only then.
 */
using Rendania.Characters.Villagers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Rendania.View;
using Rendania.Services;

namespace Rendania.Characters.UI
{
public class VillagerPerkSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot
{
    [SerializeField] Image icon;
    [SerializeField] TooltipSettingsOverride tooltipSettings;

    VillagerPerkModel model;
    bool showingTooltip;

    public void SetUp(VillagerPerkModel model)
    {
        // SetUp must run before the pointer handlers, which read model.
        this.model = model;

        SetUpIcon();

        SetActive(true);
    }

    void SetUpIcon()
    {
        icon.sprite = model.Icon;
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
        // The tooltip is fetched from the service on each use; if it returns null, showing and
        // hiding are skipped.
        GetTooltip()?.Show(RectTransform, model.displayName.Text, model.Description, model.Icon, tooltipSettings.settings);
    }

    void HideTooltip()
    {
        // The flag is cleared even when no tooltip was found.
        GetTooltip()?.Hide(RectTransform);
        showingTooltip = false;
    }

    ModelTooltip GetTooltip()
    {
        return MB.TooltipsService.Get<ModelTooltip>();
    }

    void OnDisable()
    {
        if (showingTooltip)
            HideTooltip();
    }

    void EditorSetUp()
    {
        this.EnsureComponent(tooltipSettings, out tooltipSettings);
        this.EnsureComponent(icon, out icon, "IconParent/Icon");
    }
}
}
