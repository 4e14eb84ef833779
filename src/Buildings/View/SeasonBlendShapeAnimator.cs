/*
 * Morphs the first blend shape of every listed mesh to 100 during the storm season and 0
 * otherwise. When the game is ready it snaps to the current season's value, then tweens over
 * duration on each season change. currentValue records the last applied weight, so a new tween
 * starts from wherever the previous one left off.
 */
using System.Linq;
using DG.Tweening;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings.View
{
    public class SeasonBlendShapeAnimator : GameMB
    {
        const int Hidden = 0;
        const int Shown = 100;

        [SerializeField] Ease ease = Ease.InOutQuart;
        [SerializeField] float duration = 2f;
        [SerializeField] SkinnedMeshRenderer[] meshes;

        float currentValue;

        void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            SetShapes(GetTargetValueFor(CalendarService.Season));
            
            CalendarService.OnSeasonChanged
                .Subscribe(OnSeasonChanged)
                .AddTo(this);
        }

        private void OnSeasonChanged(Season season)
        {
            // The getter reads currentValue, so a tween started mid-way through another begins
            // from the weight last applied rather than from 0 or 100.
            DOTween
                .To(GetCurrentValue, SetShapes, GetTargetValueFor(season), duration)
                .SetEase(ease);
        }

        private void SetShapes(float progress)
        {
            currentValue = progress;
            foreach (var blendShaped in meshes)
            {
                // Only blend shape index 0 is driven on each mesh.
                blendShaped.SetBlendShapeWeight(0, progress);
            }
        }

        public float GetCurrentValue() => currentValue;

        float GetTargetValueFor(Season season) => season == Season.Storm ? Shown : Hidden;

        public void EditorSetUp()
        {
            this.EnsureArray(meshes, out meshes);
            // Meshes without a shared mesh or without any blend shape are dropped from the list.
            meshes = meshes
                .Where(m => m.sharedMesh != null && m.sharedMesh.blendShapeCount > 0)
                .ToArray();

            SetAsDirty();
        }

        void EditorShowElements()
        {
            SetShapes(Shown);
        }

        void EditorHideElements()
        {
            SetShapes(Hidden);
        }

        void EditorAnimateShowElements()
        {
            OnSeasonChanged(Season.Storm);
        }

        void EditorAnimateHideElements()
        {
            // Any non-storm season maps to the hidden weight; Drizzle is used here only as such a
            // season.
            OnSeasonChanged(Season.Drizzle);
        }
    }
}
