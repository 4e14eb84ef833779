/*
 * Button that returns to the main menu. During an active tutorial it loads the menu at once
 * without saving. Otherwise it saves meta, world and game state, awaiting only the game-state
 * save, and then loads the menu.
 */
using Cysharp.Threading.Tasks;
using Rendania.View.Popups;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups
{
  public class QuitGameButton : GameMB
  {
    [SerializeField] Button button = default;

    private void Start()
    {
      button.onClick.AddListener( OnClick );
    }

    private void OnClick()
    {
      LoadMenu().Forget();
    }

    private async UniTaskVoid LoadMenu()
    {
      if ( MB.TutorialService.IsActive() ) {
        AbandonTutorial();
        return;
      }

      // The menu load starts only after the game-state save has finished.
      await Save();
      MB.Controller.LoadMenu().Forget();
    }

    private async UniTask Save()
    {
      MB.MetaStateService.SaveState();
      MB.WorldStateService.SaveState();
      await GameMB.StateService.SaveState();
    }

    private void AbandonTutorial()
    {
      MB.Controller.LoadMenu().Forget();
    }

    private void EditorSetUp()
    {
      this.EnsureComponent( button, out button );
    }
  }
}
