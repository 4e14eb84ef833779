/*
 * Tweens a directional light's intensity and shadow strength toward fire-mode values while
 * ModeService.FireMode is true, and back to the values it had at Start when it turns false.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Rendania.View.Cameras
{
    public class LightAnimator : GameMB
    {
        [SerializeField] Light dirLight;
        [SerializeField] float fireModeIntensity;
        [SerializeField] float fireModeShadowsStrenght;
        [SerializeField] float changeSpeed = 1;
        [SerializeField] Ease changeEase = Ease.Linear;

        float initialIntensity;
        float initialShadows;

        void Start()
        {
            // These are captured before subscribing, so the restore targets are the light's
            // starting values.
            initialIntensity = dirLight.intensity;
            initialShadows = dirLight.shadowStrength;

            Subscribe();
        }

        void Subscribe()
        {
            // Two filtered subscriptions split the boolean stream into start and end handlers, and
            // AddTo ties both to this component's lifetime.
            ModeService.FireMode
                       .Where((bool isOn) => isOn)
                       .Subscribe(OnFireModeStart)
                       .AddTo(this);
            ModeService.FireMode
                       .Where((bool isOn) => !isOn)
                       .Subscribe(OnFireModeEnd)
                       .AddTo(this);
        }

        void OnFireModeStart()
        {
            // The duration is 1 / changeSpeed seconds, so changeSpeed 2 gives 0.5 s; only the
            // return tweens apply changeEase.
            dirLight.DOIntensity(fireModeIntensity, 1 / changeSpeed);
            dirLight.DOShadowStrength(fireModeShadowsStrenght, 1 / changeSpeed);
        }

        void OnFireModeEnd()
        {
            dirLight.DOIntensity(initialIntensity, 1 / changeSpeed).SetEase(changeEase);
            dirLight.DOShadowStrength(initialShadows, 1 / changeSpeed).SetEase(changeEase);
        }

        void EditorSetUp()
        {
            EnsureComponent(dirLight, out dirLight);
        }
    }
}
