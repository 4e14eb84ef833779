/*
 * Requests the roadmap popup through the blackboard stream when the button is clicked, leaving the
 * showing to whatever subscribes to it.
 */
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
    public class RoadmapButton : MB
    {
        [SerializeField]
        private Button button;

        private void Start()
        {
            button.AddCallback(ShowPopup);
        }

        private void ShowPopup()
        {
            BlackboardService.RoadmapPopupRequested.OnNext(Unit.Default);
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
