/*
 * Once the game is ready, sets this RectTransform's size to one of two serialized sizes, depending
 * on which tutorial the current biome is. Other biomes keep their size, and if both checks pass,
 * the second size applies.
 */
using UnityEngine;

namespace Rendania.Tutorial.Views
{
  public class TutorialUIResizer : GameMB
  {
    [SerializeField]
    Vector2 tutorial1Size;
    [SerializeField]
    Vector2 tutorial2Size;

    void Start() => CallWhenGameReady( Adjust );

    void Adjust()
    {
      if ( TutorialService.IsFirstTutorial( Biome ) )
        RectTransform.sizeDelta = tutorial1Size;
      if ( TutorialService.IsSecondTutorial( Biome ) )
        RectTransform.sizeDelta = tutorial2Size;
    }
  }
}
