/*
 * Places a one-tile ore on the map from its saved OreState, looks up its OreModel in settings,
 * randomizes its view and registers it with OreService. Charges are kept per mine level in
 * parallel main and extra arrays. A mine's available and maximum totals add up every level up to
 * its own, counting extra charges only for the levels it has unlocked. Clicking opens the ore
 * panel and hovering shows a tooltip. Remove unregisters the ore before destroying it.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.MapObjects.Tooltips;
using Rendania.MapObjects.UI;
using Rendania.View;
using UnityEngine;
using Newtonsoft.Json;

namespace Rendania.MapObjects
{
    [RequireComponent(typeof(OreView))]
    public class Ore : GameMB, IMapObject
    {
        [SerializeField] private OreView view;
        public OreState State { get; private set; }
        public OreModel Model { get; private set; }

        public OreView View => view;
        public bool IsRotated => false;

        public bool IsTraversable => false;
        public bool BlocksSmallObjects => false;
        public Vector2Int Size => Vector2Int.one;
        public Vector2Int Field => State.position;
        public Vector3 Center => Position + new Vector3(Size.x / 2f, 0, Size.y / 2f);
        public int Rotation => 0;

        public void SetUp(OreState state)
        {
            // State must be set first, because the position and model lookups read it.
            // Registration comes last, after position, model and view are ready.
            State = state;

            SetUpPosition();
            SetModel();
            SetUpView();
            Register();
        }

        void SetUpPosition() => transform.position = State.position.ToWorld();

        void SetModel() => Model = MB.Settings.GetOre(State.model);

        void SetUpView() => view.SetUp();

        void Register() => OreService.Register(this);
        
        public string GetRefGood() => Model.refGood.Name;

        public int GetAvailableChargesFor(Mine mine)
        {
            var charges = 0;

            // Levels 0 through the mine's level are included. Example: a level-1 mine with main
            // [3,2] and extra [1,4], where only level 0's extras are unlocked, gets 3+1+2 = 6.
            for (int i = 0; i <= mine.state.level; i++)
            {
                charges += State.mainCharges[i];
                if (mine.state.unlockedExtraCharges[i]) charges += State.extraCharges[i];
            }

            return charges;
        }

        /// <summary>
        /// Same sum as GetAvailableChargesFor but taken from the model's starting counts, giving
        /// the ceiling that the available count is measured against.
        /// </summary>
        public int GetMaxChargesFor(Mine mine)
        {
            var charges = 0;

            for (int i = 0; i <= mine.state.level; i++)
            {
                charges += Model.mainCharges[i];
                if (mine.state.unlockedExtraCharges[i]) charges += Model.extraChargesLevels[i];
            }

            return charges;
        }

        public int GetMainAvailableChargesFor(int level) => State.mainCharges[level];

        public int GetExtraAvailableChargesFor(int level) => State.extraCharges[level];

        public bool RemoveMainCharge(int level)
        {
            // An empty level returns false and is left unchanged, so charges do not go below zero
            // here.
            if (State.mainCharges[level] <= 0) return false;

            State.mainCharges[level]--;
            return true;
        }
        
        public bool RemoveExtraCharge(int level)
        {
            if (State.extraCharges[level] <= 0) return false;

            State.extraCharges[level]--;
            return true;
        }

        /// <summary>
        /// Empties only this level's extra charges; main charges and other levels stay.
        /// </summary>
        public void RemoveAllExtraCharges(int level)
        {
            State.extraCharges[level] = 0;
        }

        /// <summary>
        /// Sums every level in both arrays, not only the levels some mine can reach.
        /// </summary>
        public bool HasAnyChargesLeft() => State.mainCharges.Sum() + State.extraCharges.Sum() > 0;

        public void Remove()
        {
            OreService.Unregister(this);
            Destroy();
        }

        bool IMapObject.CanBePlacedOn(Field field) => true;

        void IMapObject.Pick()
        {
            if (ShouldIgnoreClick()) return;

            OrePanel.Instance.Show(this);
        }

        /// <summary>
        /// Inactive ores, harvest mode and a running tutorial all block the panel.
        /// </summary>
        bool ShouldIgnoreClick() => !ActiveSelf || ModeService.HarvestMode.Value || MB.TutorialService.IsActive();

        void IMapObject.Unpick()
        {
        }

        bool IMapObject.CanBePicked() => ActiveSelf;

        void IMapObject.Highlight()
        {
            // No tooltip on fields that GladesService reports as glades.
            if (IsUnderFog()) return;

            MB.TooltipsService.Get<OreTooltip>()?.Show(MapService.GetField(Field), this);
        }

        void IMapObject.UnHighlight() => MB.TooltipsService.Get<OreTooltip>()?.Hide(this);

        bool IMapObject.BlocksField(int x, int y, int rotation) => true;

        /// <summary>
        /// Ore ignores rotation; the field coordinates come back unchanged.
        /// </summary>
        Vector2Int IMapObject.TransformField(int x, int y, int rotation) => new Vector2Int(x, y);
        
        bool IsUnderFog() => GladesService.IsGlade(Field);

        public override string ToString() => $"{Model.Name} on {Field}";

        private void EditorSetUp() => this.EnsureComponent(view, out view);
    }
    
    /// <summary>
    /// Saved data of an ore: its tile, model name, and remaining main and extra charges per level.
    /// </summary>
    public class OreState
    {
        public Vector2Int position;
        public string model;
        public int[] mainCharges;
        public int[] extraCharges;

        /// <summary>
        /// Parameterless constructor kept private and marked for Newtonsoft.Json deserialization.
        /// </summary>
        [JsonConstructor]
        OreState()
        {
        }

        public OreState(Vector2Int position, OreModel model)
        {
            this.position = position;
            this.model = model.Name;
            // ToArray copies the model's lists, so using up charges changes this state and not the
            // shared model.
            mainCharges = model.mainCharges.ToArray();
            extraCharges = model.extraChargesLevels.ToArray();
        }
    }
}
