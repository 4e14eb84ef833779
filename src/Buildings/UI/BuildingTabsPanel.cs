/*
 * Switches between a building panel's tabs, with the first tab as the default. StartTabs stores
 * the owning panel, hooks every tab to OnTabClicked and picks the first tab. Each switch unpicks
 * the previous tab, picks the new one and asks the panel to redo its layouts. SwitchTab shows or
 * hides a tab at run time and falls back to the first tab when the shown tab disappears.
 */
using System.Linq;
using Rendania.Services.UI;
using UnityEngine;

namespace Rendania.Buildings.UI {
public class BuildingTabsPanel : GameMB {

    [SerializeField] BuildingPanelTab[] tabs;

    BuildingPanel panel;
    BuildingPanelTab current;


    public void StartTabs(BuildingPanel panel) {
        this.panel = panel;
        StartTabs();
    }


    void StartTabs() {
        foreach (var tab in tabs) {
            tab.SetUp(OnTabClicked);
        }

        OnTabClicked(tabs.First());
    }


    void OnTabClicked(BuildingPanelTab tab) {
        // Clicking the already selected tab does nothing. On the very first call current is null,
        // so only Pick runs.
        if (tab == current) { return; }

        current?.Unpick();
        current = tab;
        current.Pick();
        panel.UpdateLayouts();
    }


    public void SwitchTab(BuildingPanelTab tab, bool isOn) {
        tab.SetActive(isOn);

        if (!isOn && tab == current) {
            OnTabClicked(tabs.First());
        }

        // The first tab stays visible only while at least one other tab is active. For example,
        // with tabs [main, storage, workers] and storage active, hiding workers still leaves main
        // visible. If no other tab is active, main is hidden.
        tabs.First().SetActive(CountActiveAdditionalTabs() > 0);
    }


    int CountActiveAdditionalTabs() {
        var counter = 0;

        // The count starts at 1 so that the first tab, whose visibility depends on this result, is
        // never counted.
        for (var i = 1; i < tabs.Length; ++i) {
            if (tabs[i].ActiveSelf) {
                ++counter;
            }
        }

        return counter;
    }

    void EditorSetUp() {
        this.EnsureArray(tabs, out tabs);
    }

}

}
