/*
 * During a tutorial, hides its object if the phase at setup is one of hideOn, and activates the
 * particle object particleDelay seconds after the phase becomes any of animateOn.
 */
using UniRx;
using Rendania.Tutorial.Model;
using UnityEngine;

namespace Rendania.Tutorial.Views
{
    public class TutorialReputationButtonAnimator : GameMB
    {
        [Header("Activation")]
        [SerializeField] private TutorialPhase[] hideOn;
        [SerializeField] private TutorialPhase[] animateOn;

        [Header("Particle")]
        [SerializeField] private GameObject particle;
        [SerializeField] private float particleDelay;

        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            if (!IsAnyTutorial())
                return;
            // Checked only once at setup, so a later switch into a hideOn phase does not hide the
            // object.
            foreach (var phase in hideOn)
                if (TutorialService.Phase.Value == phase)
                    SetActive(false);

            TutorialService.Phase.Where(p => animateOn.Contains(p)).Subscribe(_ => Show()).AddTo(this);
        }

        private void Show()
        {
            RXService.Timer(particleDelay).Subscribe(_ => particle.SetActive(true)).AddTo(this);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(particle, out particle);
        }
    }
}
