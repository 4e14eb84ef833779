/*
 * Toggles an expanded flag on each button click, rotates an icon to match, and hides the whole
 * button when there are too few elements to need it. A caller sets the threshold with SetUp and
 * reports element counts through UpdateButton; others observe IsExpanded.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class ExpandButton : GameMB
    {
        [SerializeField] private Button button;
        [SerializeField] private Image icon;
        [SerializeField] private Ease iconEase = Ease.InOutSine;
        [SerializeField] private float iconSpeed = 2;

        [Header("Settings")]
        [SerializeField] private bool topToDown = false;
        [SerializeField] private bool initialValue = false;

        private int minToDisplay;

        public ReactiveProperty<bool> IsExpanded { get; } = new ReactiveProperty<bool>();

        private void Start()
        {
            button.OnClickAsObservable()
                .Subscribe(_ => Switch())
                .AddTo(this);

            // Only Switch rotates the icon, so setting the start value here leaves the icon as
            // placed in the scene.
            IsExpanded.Value = initialValue;
        }

        public void SetUp(int minToDisplay)
        {
            this.minToDisplay = minToDisplay;

            // With a threshold of 0 or more this hides the button until a count is reported; for a
            // threshold of 3, UpdateButton(4) shows it and UpdateButton(3) hides it.
            UpdateButton(0);
        }

        public void UpdateButton(int elements)
        {
            SetActive(elements > minToDisplay);
        }

        public void Switch()
        {
            IsExpanded.Value = !IsExpanded.Value;

            RotateIcon();
        }

        private void RotateIcon()
        {
            // Expanded turns to -90 degrees and collapsed to 90, with topToDown mirroring both;
            // duration is 1 / iconSpeed, so the default speed of 2 gives 0.5 seconds.
            float angle = IsExpanded.Value ? -90 : 90;
            if (topToDown)
                angle *= -1;

            icon.transform.DOLocalRotate(new Vector3(0, 0, angle), 1f / iconSpeed, mode: RotateMode.Fast)
                .SetEase(iconEase);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(icon, out icon, "Icon");
        }
    }
}
