/*
 * Asset of end-animation tuning: the ease and duration of the camera move, the overall animation
 * duration and the zoom used.
 */
using DG.Tweening;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Seals Gameplay Config")]
    public class SealsGameplayConfig : SO
    {
        [Header("End Anim")]
        public Ease cameraMovementEase = Ease.InOutSine;
        public float endAnimCameraMovementDuration = 2f;

        public float endAnimDuration = 2.0f;
        public float endAnimZoom = 0.6f;
    }
}
