/*
 * Queues road floods requested through GameBlackboardService into the flood state list and plays
 * them one at a time. Each frame, if no flood is running and one is queued, it starts the first
 * queued one. A flood raises the water transform, removes every road in batches, publishes news
 * and waits the model's duration. It then drops the state and lowers the water back to the height
 * cached at start. The inProgress flag is what keeps floods from overlapping, and the destroy
 * token cancels the waits and tweens.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Rendania.Buildings;
using Rendania.Model.Effects.Events;
using Rendania.Model.State;

namespace Rendania.Controller.Events
{
    public class FloodController : GameMB
    {
        private List<FloodState> FloodsStates
            => StateService.Events.floods;

        private void Start()
        {
            CacheInitialPosition();
            PrepareForEvents();

            SetUpUpdate(SelfUpdate);
        }

        /// <summary>
        /// This must run before any flood moves the water, because it is the height restored after
        /// each flood.
        /// </summary>
        private void CacheInitialPosition()
        {
            initialPos = water.localPosition.y;
        }

        private void PrepareForEvents()
        {
            GameBlackboardService.OnRoadsFloodRequested
                .Subscribe(ScheduleNewFlood)
                .AddTo(this);
        }

        private void ScheduleNewFlood(RoadsFloodEffectModel model)
        {
            FloodsStates.Add(CreateState(model));
        }

        private void SelfUpdate()
        {
            if (inProgress)
            {
                return;
            }

            if (FloodsStates.Count == 0)
            {
                return;
            }

            // The started state stays in the list until its duration ends. The inProgress flag,
            // not the list, stops the same flood from being started again on the next frame.
            StartFlood(FloodsStates.First()).Forget();
        }

        private async UniTaskVoid StartFlood(FloodState state)
        {
            inProgress = true;

            await water.DOLocalMoveY(floodPosition,
                    transitionDuration)
                .SetEase(easing)
                .AsyncWaitForCompletion()
                .AsUniTask()
                .AttachExternalCancellation(
                    GetDestroyToken());

            await DestroyAllRoads();

            PublishNews(GetModel(state));

            await Tasks.DelaySec(GetModel(state).duration, GetDestroyToken());

            // The state is removed before the water lowers. The next queued flood still waits
            // until inProgress clears after the lowering tween.
            FloodsStates.Remove(state);

            await water.DOLocalMoveY(initialPos,
                    transitionDuration)
                .SetEase(easing)
                .AsyncWaitForCompletion()
                .AsUniTask()
                .AttachExternalCancellation(
                    GetDestroyToken());

            inProgress = false;
        }

        private async UniTask DestroyAllRoads()
        {
            // Removes up to batch roads per frame, always taking the first entry because each
            // Remove shrinks the collection. With batch 30 and 75 roads, this takes three frames
            // (30, 30, 15). Roads added while the loop runs are removed too.
            while (BuildingsService.Roads.Count > 0)
            {
                for (int i = 0;
                     i < batch && BuildingsService.Roads.Count > 0;
                     i++)
                {
                    BuildingsService.Roads.First().Value
                        .Remove(false);
                }

                await Tasks.Yield(GetDestroyToken());
            }
        }

        private void PublishNews(RoadsFloodEffectModel model)
        {
            if (model.publishNews)
            {
                NewsService.PublishNews(model.news.Text,
                    model.newsDescription.Text,
                    model.newsSeverity);
            }
        }

        private FloodState CreateState(
            RoadsFloodEffectModel model)
        {
            return new FloodState
            {
                model = model.Name,
                startTime = GameTime
            };
        }

        private RoadsFloodEffectModel GetModel(
            FloodState state)
        {
            // The state stores only the effect name, so the model is looked up by name; the as
            // cast yields null if the effect is of another type.
            return Settings.GetEffect(state.model) as RoadsFloodEffectModel;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(water, out water);
        }

        [SerializeField] private Transform water;
        [SerializeField] private float floodPosition;
        [SerializeField] private Ease easing = Ease.InOutSine;
        [SerializeField] private float transitionDuration = 2f;
        [SerializeField] private int batch = 30;

        private float initialPos;
        private bool inProgress;
    }
}
