/*
 * Shows a hearth's remaining burn time as a fill bar and its last fuel in a slot. Both are
 * refreshed every frame from the hearth bound by SetUp. The slot is hidden when no fuel has been
 * recorded.
 */
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {
public class HearthFirePanel : GameMB {

    [SerializeField] Image fireBar;
    [SerializeField] GoodSlot fuelSlot;
    
    Hearth hearth;


    public void SetUp(Hearth hearth) {
        this.hearth = hearth;
    }


    void Update() {
        UpdateFireBar();
        UpdateFuelSlot();
    }


    void UpdateFireBar() {
        // The fill is the fraction of burn time left. For example, 30 left of a 60 maximum gives
        // 0.5.
        fireBar.fillAmount = hearth.state.burningTimeLeft / hearth.model.maxBurningTime;
    }


    void UpdateFuelSlot() {
        if (hearth.state.lastFuel.IsNone()) {
            fuelSlot.SetActive(false);
            return;
        }
        
        fuelSlot.SetUp(hearth.state.lastFuel);
    }
    


    protected virtual void EditorSetUp() {
        this.EnsureComponent(fireBar, out fireBar, "FireProgressBar/ProgressImage");
        this.EnsureComponent(fuelSlot, out fuelSlot, "FuelSlot");
    }
}

}
