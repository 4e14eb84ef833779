/*
 * Debug-only switch that shows or hides a UI element and its particle emission on key chords. The
 * local chord toggles only this element; the global chord sets every element to one shared state
 * held in static fields. Alpha, interactability and particle emission always change together.
 */
using System.Linq;
using Rendania.Tools.Runtime;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rendania.Tools.Recording
{
    public class RecordingElement : MB
    {
        /// <summary>
        /// A chord fires when all its keys are held and the last one went down this frame, e.g.
        /// holding B then pressing 0.
        /// </summary>
        public Key[] globalTrigger = { Key.B, Key.Digit0 };
        public Key[] localTriggers = { Key.B, Key.Digit1 };

        private static bool globalState;
        /// <summary>
        /// Lets the shared state flip once per frame: the first element to see the global chord
        /// toggles it, and the others in that frame just apply the new value.
        /// </summary>
        private static int lastGlobalChangeFrame;

        private CanvasGroup canvasGroup;
        private ParticleSystem[] particles;


        private void Start() {
            if (!IsDebugMode) {
                enabled = false;
                return;
            }

            canvasGroup = GetCanvasGroup();
            particles = GetComponentsInChildren<ParticleSystem>(true);
            RXService.EveryUpdate()
                .Subscribe(_ => SelfUpdate())
                .AddTo(this);
        }

        private CanvasGroup GetCanvasGroup() {
            var cg = GetComponent<CanvasGroup>();
            if (cg == null) {
                return gameObject.AddComponent<CanvasGroup>();
            }

            return cg;
        }


        private void SelfUpdate() {
            if (WasTriggeredLocally()) {
                Switch();
            }

            if (WasTriggeredGlobally()) {
                SwitchGlobally();
            }
        }

        private void Switch() {
            // Any alpha above zero counts as shown and goes to 0; local toggles leave the shared
            // global state unchanged.
            canvasGroup.alpha = canvasGroup.alpha > 0 ? 0 : 1;
            canvasGroup.interactable = canvasGroup.alpha > 0;
            SwitchParticles(canvasGroup.interactable);
        }

        private void SwitchGlobally() {
            if (lastGlobalChangeFrame != Time.frameCount) {
                globalState = !globalState;
                lastGlobalChangeFrame = Time.frameCount;
                // Turning the global state on also enables the HUD; turning it off leaves the HUD
                // as is.
                if (globalState) {
                    RecordingRuntimeTools.EnableHUD = true;
                }
            }

            canvasGroup.alpha = globalState ? 1 : 0;
            canvasGroup.interactable = globalState;
            SwitchParticles(globalState);
        }

        private void SwitchParticles(bool isOn) {
            foreach (var p in particles) {
                if (p != null) {
                    var em = p.emission;
                    em.enabled = isOn;
                }
            }
        }

        private bool WasTriggeredLocally() {
            return localTriggers.All(t => InputService.GetKey(t)) && InputService.GetKeyDown(localTriggers.Last());
        }

        private bool WasTriggeredGlobally() {
            return globalTrigger.All(t => InputService.GetKey(t)) && InputService.GetKeyDown(globalTrigger.Last());
        }
    }
}
