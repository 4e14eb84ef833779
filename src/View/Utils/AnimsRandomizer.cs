/*
 * Plays a default animator state at a random normalized start time, then fires a random action
 * trigger at a fixed interval. The interval is drawn once from randomActionInterval at Start, so
 * each instance keeps one period.
 */
using System;
using UniRx;
using UnityEngine;

namespace Rendania.View.Utils
{
    public class AnimsRandomizer : MB
    {
        [SerializeField] private Animator animator;
        [SerializeField] private Vector2 randomActionInterval = new Vector2(5, 10);
        [SerializeField] private string defaultState;
        [SerializeField] private string[] actionsTriggers;

        void Start()
        {
            // A random start time keeps several copies of the same animation out of sync.
            animator.Play(Animator.StringToHash(defaultState), 0, RNG.Float());
            
            RXService.Interval(randomActionInterval.Random())
                .Subscribe(_ => PlayAction())
                .AddTo(this);
        }

        void PlayAction()
        {
            animator.SetTrigger(ArrayShuffler.RandomElement(actionsTriggers));
        }

        void Reset()
        {
            this.EnsureComponent(animator, out animator);
        }
    }
}
