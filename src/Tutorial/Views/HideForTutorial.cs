/*
 * Deactivates its object once the game is ready if the current biome is the first or second
 * tutorial and the matching serialized flag is set; nothing here turns it back on.
 */
using UnityEngine;

namespace Rendania.Tutorial.Views
{
    public class HideForTutorial : GameMB
    {
        [SerializeField] private bool hideInFirstTutorial = true;
        [SerializeField] private bool hideInSecondTutorial;

        private void Start()
        {
            CallWhenGameReady(Refresh);
        }

        private void Refresh()
        {
            if (hideInFirstTutorial && TutorialService.IsFirstTutorial(Biome))
                SetActive(false);
            if (hideInSecondTutorial && TutorialService.IsSecondTutorial(Biome))
                SetActive(false);
        }
    }
}
