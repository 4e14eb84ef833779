/*
 * Shows one recipe in the panel: its icon, the owned grade's icon when there is one, and a marker
 * comparing the owned and offered grades.
 */
using Rendania.Buildings;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Construction {
public class BuildButtonTooltipRecipesPanelSlot : GameMB {

    [SerializeField] Image icon;
    [SerializeField] Image iconGradeOwned;
    [SerializeField] GameObject newMarker;
    [SerializeField] GameObject upgradeMarker;
    [SerializeField] GameObject downgradeMarker;

    public void SetUp(Sprite sprite, RecipeGradeModel ownedGrade, RecipeGradeModel targetGrade) {
        SetUpIcons(sprite, ownedGrade);
        SetUpMarkers(ownedGrade, targetGrade);
        SetActive(true);
    }

    void SetUpIcons(Sprite sprite, RecipeGradeModel ownedGrade) {
        icon.sprite = sprite;
        iconGradeOwned.sprite = ownedGrade?.icon;
        iconGradeOwned.SetActive(ownedGrade != null);
    }

    /// <summary>
    /// A null owned grade shows only the new marker. Otherwise, owned level 1 against target 2
    /// shows upgrade, 3 against 2 shows downgrade, and equal levels show no marker. targetGrade is
    /// read only when ownedGrade is set.
    /// </summary>
    void SetUpMarkers(RecipeGradeModel ownedGrade, RecipeGradeModel targetGrade) {
        newMarker.SetActive(ownedGrade == null);
        upgradeMarker.SetActive(ownedGrade != null && ownedGrade.level < targetGrade.level);
        downgradeMarker.SetActive(ownedGrade != null && ownedGrade.level > targetGrade.level);
    }

    void EditorSetUp() {
        EnsureComponent(icon, out icon, "Icon");
        EnsureComponent(iconGradeOwned, out iconGradeOwned, "Icon/Grade");
        EnsureComponent(upgradeMarker, out upgradeMarker, "Upgrade");
        EnsureComponent(downgradeMarker, out downgradeMarker, "Downgrade");
    }

}

}
