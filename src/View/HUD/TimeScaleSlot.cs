/*
 * One speed button. A click requests its configured time scale as a user change. Every slot
 * listens to OnTimeChanged and highlights itself only when the current scale equals its own value,
 * unhighlighting otherwise. The slot sound plays only for user-based changes, so scale changes
 * made by code switch the highlight silently.
 */
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model.Sound;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class TimeScaleSlot : GameMB
    {
        [SerializeField] private TMP_Text counter;
        [SerializeField] private Button button;
        /// <summary>
        /// Serialized speed this slot represents; it is compared for exact equality with the
        /// service's scale.
        /// </summary>
        [SerializeField] private float timeScale;
        [SerializeField] private SoundRef sound;
        [SerializeField] private UIHighlight highlight;

        public float Scale => timeScale;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
            // Starts unhighlighted, so no slot is highlighted before the first time-change event.
            UnPick();
            TimeScaleService.OnTimeChanged
                .Subscribe(OnTimeChanged)
                .AddTo(this);
        }

        private void OnTimeChanged(bool userBased)
        {
            // Exact float comparison, so the service must hold the same value this slot set, for
            // example 2 matching 2.
            if (TimeScaleService.Scale.Value == timeScale)
            {
                Pick(userBased);
                return;
            }

            UnPick();
        }

        private void OnClick()
        {
            // The true flag marks the change as user-based, which makes the matching slot play its
            // sound.
            TimeScaleService.Change(timeScale, true);
        }

        public void Pick(bool userBased)
        {
            highlight.Highlight();
            if (userBased)
            {
                SoundsManager.PlaySoundEffect(sound.GetNext());
            }
        }

        public void UnPick()
        {
            highlight.Unhighlight();
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref button);
            this.EnsureComponent(ref counter, "Desc");
            this.EnsureComponent(ref highlight, "Highlight");
        }
    }
}
