/*
 * Shows a decoration's building panel together with its active effects, and exposes the panel
 * through the static Instance set in Awake. It does no per-update work, because OnUpdate is empty.
 */
#nullable enable
using System.Collections.Generic;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class DecorationPanel : BuildingPanel
    {
        public static DecorationPanel Instance = null!;

        [SerializeField] GameObject activeEffectsParent = null!;
        [SerializeField] List<EffectSlot> activeEffects = null!;

        void Awake() => Instance = this;

        public void Show(Decoration decoration)
        {
            SetUpBuilding(decoration);
            SetUpActiveEffects(decoration);
        }

        protected override void OnUpdate()
        {}

        void SetUpActiveEffects(Decoration decoration)
        {
            SetUpEffects(activeEffects, decoration.model.activeEffects, false);
            // The whole effects section is hidden when the decoration model lists no active
            // effects.
            activeEffectsParent.SetActive(decoration.model.activeEffects.Length > 0);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(out activeEffectsParent, "Content/ActiveEffectsPanel");
            this.EnsureArray(out activeEffects, "Content/ActiveEffectsPanel");
        }
    }
}
