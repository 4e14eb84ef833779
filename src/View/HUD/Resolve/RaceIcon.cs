/*
 * Shows a race's round icon in a single image.
 */
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Resolve {

public class RaceIcon : MB {

    [SerializeField] Image icon;
    
    public void SetUp(RaceModel race) {
        icon.sprite = race.roundIcon;
    }
    
    void EditorSetUp() {
        EnsureComponent(icon, out icon);
    }
    
}

}
