/*
 * Returns from the world map to the menu, first saving the meta state, world state and profiles
 * unless the tutorial is active.
 */
using Rendania.View;
using Rendania.View.HUD;
using Rendania.Buildings;
using UniRx.Diagnostics;
using UnityEngine.Assertions;
using Rendania.Services.World;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {
  public class QuitWorldButton : WorldMB {

    [SerializeField] Button button = default;

    void Start() {
      button.onClick.AddListener(OnClick);
    }

    void OnClick() {
      LoadMenu();
    }

    void LoadMenu() {
      // The save runs before the menu load is started, and the load is not awaited.
      Save();
      MB.Controller.LoadMenu().Forget();
    }

    void Save() {
      // While the tutorial is active nothing is saved, but the menu is still loaded.
      if (MB.TutorialService.IsActive())
        return;
      MB.MetaStateService.SaveState();
      MB.WorldStateService.SaveState();
      MB.ProfilesService.SaveProfiles();
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, and the call here
    /// fills in the button reference.
    /// </summary>
    void Reset() {
      this.EnsureComponent(button, out button);
    }

  }

}
