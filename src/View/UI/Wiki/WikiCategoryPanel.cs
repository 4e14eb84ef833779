/*
 * Base for wiki category panels: the owner passes a callback in SetUp, subclasses initialize in
 * OnStart and fill in content in OnShow, and RequestPopup asks the owner to show this panel.
 */
using Rendania.Model;
using Rendania.Model.Meta;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public abstract  class WikiCategoryPanel : MB
    {
        public Sprite buttonIcon;
        public LocaText tooltipText;

        private System.Action<WikiCategoryPanel> showCallback;

        public void SetUp(System.Action<WikiCategoryPanel> showCallback)
        {
            this.showCallback = showCallback;
            OnStart();
            // Panels always start hidden, after OnStart has run.
            Hide();
        }
        /// <summary>
        /// Invokes the callback without a null check, so SetUp must run first.
        /// </summary>
        protected void RequestPopup() => showCallback.Invoke(this);

        public void Show()
        {
            SetActive(true);
            OnShow();
        }
        protected abstract void OnShow();

        public void Hide() => SetActive(false);

        protected abstract void OnStart();
    }
}
