/*
 * Opens the configured URL in the system handler when the button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class LinkButton : MB
    {
        [SerializeField] private Button button;
        [SerializeField] private string url;

        private void Start()
        {
            button.onClick.AddListener(OpenUrl);
        }

        private void OpenUrl()
        {
            Application.OpenURL(url);
        }

        private void Reset()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
