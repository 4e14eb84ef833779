/*
 * Drives the emission color of a cloned blight material and adds hearth corruption each frame
 * while cysts are active. Once the game is ready, it clones the serialized material, publishes the
 * clone on the blackboard and sets its color from the current cyst state without animation. It
 * then tweens the color on cyst activation and deactivation events. Deactivation also resets
 * corruption on every hearth, and activation schedules two delayed sounds. Separately, a per-frame
 * update adds the computed corruption to the first hearth, but only while cysts are active and
 * past their activation transition.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model.Configs;
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Buildings
{
    public class BlightController : GameMB
    {
        [SerializeField] private Material blightMaterial;
        [SerializeField, ColorUsage(true, true)] private Color passiveColor;
        [SerializeField, ColorUsage(true, true)] private Color activeColor;

        /// <summary>
        /// Copy of blightMaterial created once in CreateMaterial. All color changes go to this
        /// copy, not to the serialized asset, and OnDestroy destroys it.
        /// </summary>
        private Material materialInstance;
        private BlightConfig Config => MB.Settings.blightConfig;

        private void Start()
        {
            CallWhenGameReady(SetUp);
            SetUpUpdate(ActivationUpdate, true);
        }

        private void SetUp()
        {
            RestoreMaterial();
            PrepareForEvents();
        }

        private void RestoreMaterial()
        {
            CreateMaterial();
            // Sets the color instantly rather than tweening, so a loaded game whose cysts are
            // already active starts with the active color.
            SetColor(BlightService.AreCystsActive() ? activeColor : passiveColor);
        }

        private void PrepareForEvents()
        {
            BlightService.OnCystsActivation.Subscribe(OnCystsActivation).AddTo(this);
            BlightService.OnCystsDeactivation.Subscribe(OnCystsDeactivation).AddTo(this);
        }

        private void OnCystsActivation()
        {
            AnimateActive();
        }

        private void OnCystsDeactivation()
        {
            AnimatePassive();
            // Resetting every hearth here discards the corruption gathered while the cysts were
            // active.
            ClearHearths();
        }

        private void ClearHearths()
        {
            foreach (var hearth in BuildingsService.Hearths.Values)
            {
                hearth.ResetCoruption();
            }
        }

        private void AnimateActive()
        {
            // Tweens the emission color over transitionDuration. SetUpdate(false) keeps the tween
            // on scaled time, so time scale and pause affect it.
            materialInstance
                .DOColor(activeColor, "_EmissionColor", MB.Settings.blightConfig.transitionDuration)
                .SetUpdate(false);

            // Both sounds run fire-and-forget in parallel, each timing its own delay from the
            // moment of activation rather than one after the other.
            PlayOpeningSound().Forget();
            PlayOpeningCompletedSound().Forget();
        }

        private async UniTaskVoid PlayOpeningSound()
        {
            // The delay is tied to the destroy token, so the sound is dropped if the controller is
            // destroyed first. The check after the wait skips the sound if no cysts are active by
            // then.
            await Tasks.DelaySec(MB.Settings.blightConfig.timeToOpenSound, GetDestroyToken(), false);
            if (BlightService.GetGlobalActiveCysts() > 0)
            {
                MB.SoundsManager.PlaySoundEffect(MB.Sounds.CystOpening);
            }
        }

        private async UniTaskVoid PlayOpeningCompletedSound()
        {
            await Tasks.DelaySec(MB.Settings.blightConfig.timeToOpenCompletedSound, GetDestroyToken(), false);
            if (BlightService.GetGlobalActiveCysts() > 0)
            {
                MB.SoundsManager.PlaySoundEffect(MB.Sounds.CystOpeningCompleted);
            }
        }

        private void AnimatePassive()
        {
            materialInstance
                .DOColor(passiveColor, "_EmissionColor", MB.Settings.blightConfig.transitionDuration)
                .SetUpdate(false);
        }

        private void SetColor(Color color)
        {
            materialInstance.SetColor("_EmissionColor", color);
            materialInstance.EnableKeyword("_EmissionColor");
        }

        private void TestActive()
        {
            SetColor(activeColor);
        }

        private void TestPassive()
        {
            SetColor(passiveColor);
        }

        private void CreateMaterial()
        {
            // RestoreMaterial must run only once per controller; a second call fails this
            // assertion.
            Assert.IsNull(materialInstance);

            materialInstance = Instantiate(blightMaterial);
            materialInstance.name = "Blight Material Instance";
            materialInstance.SetInt("_Emission", 1);
            materialInstance.EnableKeyword("_Emission");

            // Code reading the blackboard gets this same instance, so the tweens in this class
            // show on anything rendered with it.
            GameBlackboardService.BlightMaterial.Value = materialInstance;
        }

        private void OnDestroy()
        {
            // The null check covers a controller destroyed before the game was ready, when SetUp
            // and CreateMaterial never ran.
            if (materialInstance != null)
            {
                Destroy(materialInstance);
            }
        }

        private void ActivationUpdate()
        {
            // Corruption builds only while cysts are active and their activation transition is
            // over. Inactive cysts, or cysts still in transition, add nothing this frame.
            if (!BlightService.AreCystsActive())
            {
                return;
            }

            if (BlightService.IsActivationTransition())
            {
                return;
            }

            AddCoruption(CalculateFrameCorruption());
        }

        private float CalculateFrameCorruption()
        {
            return BlightService.CalculateFrameCorruption();
        }

        private void AddCoruption(float amount)
        {
            // Only the first hearth in Hearths.Values receives corruption. First throws
            // InvalidOperationException when the dictionary is empty.
            BuildingsService.Hearths.Values.First().AddCoruption(amount);
        }
    }
}
