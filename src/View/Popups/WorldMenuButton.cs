/*
 * Button that publishes a request on the world blackboard's menu-request stream, with its click
 * callback registered only once the map is ready.
 */
using Rendania.View.Popups;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups
{
  public partial class WorldMenuButton : WorldMB
  {
    [SerializeField] Button button = default;

    private void Start()
    {
      CallWhenMapReady( StartButton );
    }

    private void StartButton()
    {
      button.AddCallback( () => WorldBlackboardService.OnWorldMenuRequested.OnNext() );
    }

    private void EditorSetUp()
    {
      this.EnsureComponent( button, out button );
    }
  }
}
