using Cysharp.Threading.Tasks;
using Rendania.Model.Sound;
using Rendania.View.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    /// <summary>
    /// Yes/no question with a header and a description. Show resolves true on confirm and false on
    /// cancel, back, the backdrop or a newer Show. The first one loaded is the one
    /// GetDecisionPopup hands out, until it is destroyed.
    /// </summary>
    public class DecisionPopup : Popup, IBackable
    {
        [SerializeField] TMP_Text header;
        [SerializeField] TMP_Text desc;
        [SerializeField] Button confirmButton;
        [SerializeField] Button cancelButton;

        UniTaskCompletionSource<bool> completionSource;
        bool registered;

        protected override void Start()
        {
            base.Start();
            confirmButton.onClick.AddListener(Confirm);
            cancelButton.onClick.AddListener(Hide);
            CallWhenControllerReady(Register);
        }

        void Register()
        {
            if (BlackboardService.DecisionPopup.Value != null)
                return;
            BlackboardService.DecisionPopup.Value = this;
            registered = true;
        }

        void OnDestroy()
        {
            // The popup goes with its scene, so the next scene's popup can take its place.
            if (registered && BlackboardService.DecisionPopup.Value == this)
                BlackboardService.DecisionPopup.Value = null;
        }

        public UniTask<bool> Show(string header, string desc)
        {
            // A question still open is answered no before the new one replaces it.
            completionSource?.TrySetResult(false);
            completionSource = new UniTaskCompletionSource<bool>();

            this.header.text = header;
            this.desc.text = desc;
            // Registered once however many questions follow each other.
            BackableService.Unregister(this);
            BackableService.Register(this);
            AnimateShow();
            return completionSource.Task;
        }

        void Confirm() => Close(true);

        public override void Hide() => Close(false);

        public void Back() => Hide();

        void Close(bool result)
        {
            // The popup is closed before the answer goes out, so an awaiting caller may open it
            // again at once.
            BackableService.Unregister(this);
            base.Hide();
            var source = completionSource;
            completionSource = null;
            source?.TrySetResult(result);
        }

        protected override GameObject GetMainParent() => content.gameObject;

        protected override SoundModel GetShowSound() => Sounds.DecisionPopupShow;
    }
}
