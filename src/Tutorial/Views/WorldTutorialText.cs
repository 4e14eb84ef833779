/*
 * Tutorial text for the world map: setup waits for the world services' loading callback and
 * applies only while a tutorial is active.
 */
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Tutorial.Views
{
  public class WorldTutorialText : TutorialText, IWorldObject
  {
    protected override void Start() => this.GetWorldServices()
      .AddLoadingCallback( SetUp );

    protected override bool IsAnyTutorial() => TutorialService.IsActive();
  }
}
