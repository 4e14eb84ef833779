/*
 * Once the game is ready, parents the post-process volumes to the main camera, drives an Animator
 * by season and toggles motion blur from client preferences. The season is applied right away and
 * again on each change by firing the Animator trigger named after the Season value, so the
 * controller needs a trigger for every season name.
 */
using System;
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Rendania.View.Cameras
{
    public class PostProcessesAnimator : GameMB
    {
        [SerializeField] Animator animator;
        [SerializeField] Volume[] volumes;


        void Start()
        {
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            AttachToCamera();
            AnimateSeason(CalendarService.Season);
            CalendarService.OnSeasonChanged.Subscribe(AnimateSeason);
            PrepareForOptions();
        }

        void PrepareForOptions()
        {
            MB.ClientPrefsService.MotionBlur
               .Subscribe(AdjustMotionBlur)
               .AddTo(this);
        }

        void AttachToCamera()
        {
            // Passing false for worldPositionStays keeps the serialized local offset, which now
            // becomes relative to the camera.
            transform.SetParent(GameController.MainCamera.transform, false);
        }

        void AnimateSeason(Season season)
        {
            animator.SetTrigger(season.ToString());
        }

        void AdjustMotionBlur(bool isOn)
        {
            AdjustEffect<MotionBlur>(isOn);
        }

        void AdjustEffect<T>(bool active) where T : VolumeComponent
        {
            foreach (var volume in volumes)
            {
                // Volumes whose profile lacks the effect are skipped.
                volume.profile.TryGet(out T effect);
                if (effect != null)
                    effect.active = active;
            }
        }

        void EditorSetUp()
        {
            EnsureArray(volumes, out volumes);
        }
    }
}
