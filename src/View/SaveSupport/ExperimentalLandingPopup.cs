/*
 * Landing notice that appears only in experimental builds. In any other build, Start deactivates
 * the object and returns before wiring buttons, showing, or calling base.Start. In experimental
 * builds the confirm button hides the notice, which animates in once the controller is ready.
 */
using Rendania.View.Popups;
using Rendania.WorldMap;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.SaveSupport
{
  public class ExperimentalLandingPopup : Popup, IWorldObject
  {
    [SerializeField] Button confirmButton = default;

    protected override void Start()
    {
      if ( !Build.isExperimental ) {
        SetActive( false );
        return;
      }

      StartButtons();

      // Showing waits until the controller is ready, rather than running at once in Start.
      this.CallWhenControllerReady( AnimateShow );

      base.Start();
    }

    private void StartButtons()
    {
      confirmButton.AddCallback( Hide );
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent( confirmButton, out confirmButton, "Content/Confirm" );
    }
  }
}
