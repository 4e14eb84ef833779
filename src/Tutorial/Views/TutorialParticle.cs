/*
 * Switches particle emission on and off to follow the tutorial phase. Once the game is ready, and
 * only during a tutorial, it subscribes to phase changes. A phase listed in animateShowOn enables
 * emission on every particle system after delay seconds, and any other phase disables it at once.
 */
using UniRx;
using UnityEngine;

namespace Rendania.Tutorial.Views
{
    public class TutorialParticle : GameMB
    {
        [SerializeField] private float delay = 1f;

        [Header("Activation")]
        [SerializeField] private Model.TutorialPhase[] animateShowOn;

        [Header("Refs")]
        [SerializeField] private ParticleSystem[] particles;

        protected virtual void Start()
        {
            CallWhenGameReady(SetUp);
        }

        protected void SetUp()
        {
            // Outside any tutorial no subscription is made, so emission stays as it was authored
            // in the scene.
            if (!IsAnyTutorial())
                return;

            PrepareForActiveTutorial();
        }

        private void PrepareForActiveTutorial()
        {
            TutorialService.Phase.Subscribe(UpdateState).AddTo(this);
        }

        private void UpdateState(Model.TutorialPhase value)
        {
            if (animateShowOn.Contains(value))
                AnimateShow();
            else
                Hide();
        }

        private void Show()
        {
            foreach (var particle in particles)
            {
                var emission = particle.emission;
                emission.enabled = true;
            }
        }

        private void Hide()
        {
            Log.Info($"[D] Show: {TutorialService.Phase}");
            foreach (var particle in particles)
            {
                var emission = particle.emission;
                emission.enabled = false;
            }
        }

        private void AnimateShow()
        {
            // The timer subscription is tied to this object's lifetime through AddTo, so it is
            // dropped if the object is destroyed before delay elapses.
            RXService.Timer(delay).Subscribe(_ => Show()).AddTo(this);
        }

        private void EditorSetUp()
        {
            this.EnsureArray(particles, out particles);
        }
    }
}
