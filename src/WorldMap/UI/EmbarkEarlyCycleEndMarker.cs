/*
 * Shows the marker only when the field lies in the configured sealed biome and the storm is not
 * about to come.
 */
using Rendania.View.Warnings;
using UnityEngine;

namespace Rendania.WorldMap.UI {

public class EmbarkEarlyCycleEndMarker : WorldMB {

    [SerializeField] GameObject content;

    public void SetUp(WorldField field) {
        SetActive(field.Biome == Settings.worldConfig.sealedBiome && !WorldCalendarService.IsStormAboutToCome());
    }

    #region Editor
    void EditorSetUp() {
        EnsureComponent(ref content, "Content");
    }
    #endregion

}

}
