/*
 * Saves the profile, meta and world state if enabled, then quits the application from a button.
 * The button is disabled first, and the quit comes five frames after the saves.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
    public class QuitAppButton : MB
    {
        [SerializeField]
        private bool save = true;

        [SerializeField]
        private Button button;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            SaveAndQuit().Forget();
        }

        private async UniTaskVoid SaveAndQuit()
        {
            // Disabling the button first stops a second click from starting another save-and-quit.
            button.interactable = false;
            ExecuteSaves();
            // The five-frame wait is tied to this object's destroy token, so destroying the object
            // ends the wait before Quit.
            await Tasks.DelayFrame(5, GetDestroyToken());
            Application.Quit();
        }

        private void ExecuteSaves()
        {
            // With save off, the app still quits after the delay, just without writing anything.
            if (!save)
            {
                return;
            }
            ProfilesService.SaveProfiles();
            MetaStateService.SaveState();
            WorldStateService.SaveState();
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
