/*
 * Highlights the map object under the mouse after a short unscaled-time delay, and drops the
 * highlight when the pointer moves over UI. A change of hovered object unhighlights the previous
 * one and resets the timer. Each frame, Update checks for a destroyed object, the delay and UI
 * overlap before calling Highlight.
 */
using Rendania.Buildings;
using UniRx;
using UnityEngine;

namespace Rendania.MapObjects.Tooltips {
    public class MapObjectsTooltipsController : GameMB {
        private const float highlightDelay = 0.01f;

        private IMapObject current;
        private float lastMouseOverTime;
        private bool highlighting;

        private void Start() {
            CallWhenGameReady(SetUp);
        }

        private void SetUp() {
            // Skips the value held at subscription time, so only later changes of the hovered
            // object are handled.
            GameInputService.MouseoverObject.SkipLatestValueOnSubscribe().Subscribe(OnMouseoverObjectChanged).AddTo(this);
        }

        private void OnMouseoverObjectChanged(IMapObject newObject) {
            if (current == newObject) {
                return;
            }

            current?.UnHighlight();
            current = newObject;
            lastMouseOverTime = GameTimeService.UnscaledTime;
            highlighting = false;
        }

        private void Update() {
            if (current == null) {
                return;
            }

            if (current.Destroyed) {
                return;
            }

            if (highlighting) {
                CheckUIOverlap();
                return;
            }

            // With the 0.01 second delay, an object first hovered at 5.00 is highlighted on the
            // first frame at or after 5.01.
            if (GameTimeService.UnscaledTime < lastMouseOverTime + highlightDelay) {
                return;
            }

            if (MB.InputService.IsOverUI()) {
                return;
            }

            Highlight();
        }

        private void CheckUIOverlap() {
            if (!MB.InputService.IsOverUI()) {
                return;
            }

            current?.UnHighlight();
            highlighting = false;
        }

        private void Highlight() {
            highlighting = true;
            current.Highlight();
        }
    }
}
