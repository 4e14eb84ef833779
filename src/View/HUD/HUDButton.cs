/*
 * Abstract base for HUD buttons that pass clicks to a subclass's Click and, while shown, pulse a
 * highlight image between two colours. Start builds an endlessly looping yoyo tween; Show restarts
 * it from the start colour, and Hide pauses it before deactivating the object.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public abstract class HUDButton : GameMB
    {
        [Header("Animation")]
        [SerializeField] float animSpeed = 1f;
        [SerializeField] Ease animEase = Ease.Linear;
        [SerializeField] Color highlightStart = Color.white;
        [SerializeField] Color highlightEnd = Color.white;

        [SerializeField] Image highlight;
        [SerializeField] Button button;

        Tween tween;

        protected abstract void Click();

        protected virtual void Start()
        {
            StartButton();
            CreateHighlight();
        }

        void StartButton()
        {
            button.OnClickAsObservable()
                .Subscribe(_ => Click())
                .AddTo(this);
        }

        public virtual void Show()
        {
            ShowHighlight();
            SetActive(true);
        }

        void ShowHighlight()
        {
            tween.Restart();
        }

        public virtual void Hide()
        {
            tween.Pause();
            SetActive(false);
        }

        void CreateHighlight()
        {
            highlight.color = highlightStart;
            // Each half-cycle lasts 1 / animSpeed seconds, e.g. an animSpeed of 2 gives 0.5 s from
            // the start colour to the end colour and 0.5 s back; a loop count of -1 repeats
            // forever.
            tween = highlight.DOColor(highlightEnd, 1f / animSpeed)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(animEase);
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(highlight, out highlight, "Highlight");
        }
    }
}
