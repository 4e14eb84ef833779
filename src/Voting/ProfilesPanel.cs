/*
 * Menu button that shows the current profile's display name and, when clicked, posts a blackboard
 * request that ProfilesPopup listens to in order to open itself.
 */
using UniRx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Voting
{
    public class ProfilesPanel : MB
    {
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text profileText;

        private void Start()
        {
            StartButton();
            CallWhenControllerReady(SetUpSlowUpdate);
        }

        private void StartButton()
        {
            button.AddCallback(OnButtonClicked);
        }

        private void SetUpSlowUpdate()
        {
            // The label is polled every second instead of being bound to profile events, and is
            // also set at once so it is not blank until the first tick.
            RXService.Interval(1f).Subscribe(_ => UpdateText()).AddTo(this);
            UpdateText();
        }

        private void UpdateText()
        {
            profileText.text = ProfilesService.GetProfileDisplayName();
        }

        private void OnButtonClicked()
        {
            BlackboardService.ProfilesPopupRequested.OnNext(Unit.Default);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(profileText, out profileText, "Text");
        }
    }
}
