/*
 * Keeps an occupancy grid of map objects beside the field map and mirrors it into the A*
 * pathfinding graph. SetNewGrid must come first: it stores the fields, allocates an empty object
 * grid of the same size, sizes the roads grid and resets every node's tag, and loading waits until
 * then. Placement checks rotate each blocking local cell of a footprint and test it against flags
 * for emptiness, glades and the object's own rules. Placing writes the object into its blocking
 * cells and tags non-traversable ones, and removal clears them back to the default tag.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Controller.Generator;
using Rendania.View;
using Pathfinding;
using UnityEngine;
using UnityEngine.Assertions;
using Object = System.Object;

namespace Rendania.Services
{
    public class MapService : GameService, IMapService
    {
        /// <summary>
        /// Cell (x, y) is looked up in the pathfinding graph at world point (x + 0.5, 0, y + 0.5),
        /// its centre.
        /// </summary>
        private readonly Vector3 filedCenterOffset = new(.5f, 0, .5f);
        private const uint defaultTag = 1;
        /// <summary>
        /// Tag written by SetHardTerrain under objects that are not traversable; other cells keep
        /// defaultTag.
        /// </summary>
        private const uint blockingObjectsTag = 2;

        /// <summary>
        /// Indexed [x, y]. Null means no placed object, in which case GetObjectOn falls back to ore
        /// or the field.
        /// </summary>
        private IMapObject[,] grid;

        public Map<Field> Fields { get; private set; }

        /// <summary>
        /// Fields stays null until SetNewGrid runs, so loading cannot finish before a map is
        /// supplied.
        /// </summary>
        protected override async UniTask OnLoading()
            => await UniTask.WaitWhile(() => Fields == null, PlayerLoopTiming.Update, DestroyToken);

        public Field GetField(Vector2Int pos) => Fields.Get(pos);
        public Field GetField(int x, int y) => Fields.Get(x, y);

        public void SetNewGrid(Map<Field> fields)
        {
            Fields = fields;
            grid = new IMapObject[fields.width, fields.height];
            Serviceable.RoadsService.SetNewGrid(fields.width, fields.height);
            SetUpTag();
        }

        private void SetUpTag()
        {
            for (var x = 0; x < Fields.width; x++)
            for (var y = 0; y < Fields.height; y++)
            {
                // Every cell starts at the default tag, the same one used after an object
                // is removed.
                AstarPath.active.GetNearest(new Vector3(x, 0, y) + filedCenterOffset).node.Tag = defaultTag;
            }
        }

        /// <summary>
        /// Checks a model before any object exists. Each blocking local cell, rotated by the model,
        /// is offset from the target field, and a cell that is off the map, occupied or on a
        /// terrain not allowed fails. Non-blocking cells are skipped and may overlap anything. For
        /// example, if rotation maps local (1,0) to (0,1), a model at (5,5) tests field (5,6) for
        /// that cell.
        /// </summary>
        public bool CanPlaceOnGrid(IMapObjectModel model, Vector2Int field, int rotation)
        {
            for (var x = 0; x < model.Width; x++)
            for (var y = 0; y < model.Height; y++)
            {
                if (!model.BlocksField(x, y, rotation)) continue;

                var checkedField = TransformField(model, field, x, y, rotation);

                if (checkedField == null || !IsFieldEmpty(checkedField) ||
                    !model.AllowedTerrains.Contains(checkedField.Type)) return false;
            }

            return true;
        }

        public bool CanPlaceOnGrid(IMapObject mapObject, Vector2Int field, int rotation, GridCheck check)
        {
            // Loop bounds use Size when the rotation matches the object's own, and Size.Invert()
            // for any other rotation.
            var size = rotation == mapObject.Rotation ? mapObject.Size : mapObject.Size.Invert();
            for (var localX = 0; localX < size.x; localX++)
            for (var localY = 0; localY < size.y; localY++)
            {
                if (!mapObject.BlocksField(localX, localY, rotation)) continue;

                // Rotated cells go straight to Fields.Get with no bounds check, so the caller must
                // keep the footprint on the map.
                var checkedField = TransformField(mapObject, localX, localY, rotation);
                if (!IsGridCheckPassed(mapObject, check, checkedField)) return false;
            }

            return true;
        }

        /// <summary>
        /// Checks one absolute cell. (x, y) becomes local coordinates relative to the object's
        /// Field; for example, an object at (4,7) queried at (5,7) gives local (1,0). A cell the
        /// object does not block at that rotation always counts as available, even if occupied.
        /// </summary>
        public bool IsFieldAvailableFor(IMapObject mapObject, int x, int y, int rotation, GridCheck check)
        {
            if (!InBounds(x, y)) return false;

            var localX = x - mapObject.Field.x;
            var localY = y - mapObject.Field.y;
            if (!mapObject.BlocksField(localX, localY, rotation)) return true;

            var field = TransformField(mapObject, localX, localY, rotation);
            return IsGridCheckPassed(mapObject, check, field);
        }

        /// <summary>
        /// Every requested flag must pass. Grid fails on any occupant, while GridOnlyOthers fails
        /// only on an occupant other than this object, so Grid combined with GridOnlyOthers acts
        /// like Grid.
        /// </summary>
        private bool IsGridCheckPassed(IMapObject mapObject, GridCheck check, Field checkedField)
        {
            if (HasFlag(check, GridCheck.Grid) && !IsFieldEmpty(checkedField)) return false;
            if (HasFlag(check, GridCheck.GridOnlyOthers) && !IsFieldEmpty(checkedField) &&
                GetObjectOn(checkedField.Pos) != mapObject) return false;
            if (HasFlag(check, GridCheck.Glades) && Serviceable.GladesService.IsGlade(checkedField.Pos)) return false;
            if (HasFlag(check, GridCheck.Self) && !mapObject.CanBePlacedOn(checkedField)) return false;
            return true;
        }

        /// <summary>
        /// Assertion form of IsGridCheckPassed for one absolute field that also asserts bounds.
        /// Messages name the occupant so a failed placement can be traced.
        /// </summary>
        private void AssertGridCheck(IMapObject mapObject, GridCheck check, Vector2Int field)
        {
            Assert.IsTrue(InBounds(field), $"{GetGridCheckAssertionPrefix(mapObject)} {field} is out of bounds!");
            var checkedField = GetField(field);
            if (HasFlag(check, GridCheck.Grid))
                Assert.IsTrue(IsFieldEmpty(checkedField), $"{GetGridCheckAssertionPrefix(mapObject)} {checkedField.Pos} is occupied by {GetObjectOn(checkedField.Pos)}!");
            if (HasFlag(check, GridCheck.GridOnlyOthers))
                Assert.IsTrue(IsFieldEmpty(checkedField) || GetObjectOn(checkedField.Pos) == mapObject, $"{GetGridCheckAssertionPrefix(mapObject)} {checkedField.Pos} is occupied by {GetObjectOn(checkedField.Pos)}!");
            if (HasFlag(check, GridCheck.Glades))
                Assert.IsFalse(Serviceable.GladesService.IsGlade(checkedField.Pos), $"{GetGridCheckAssertionPrefix(mapObject)} {checkedField.Pos} is glade field!");
            if (HasFlag(check, GridCheck.Self))
                Assert.IsTrue(mapObject.CanBePlacedOn(checkedField), $"{GetGridCheckAssertionPrefix(mapObject)} {checkedField.Pos} failed self check!");
        }

        private string GetGridCheckAssertionPrefix(IMapObject mapObject)
            => $"Grid assert failed for {mapObject} with rotation {mapObject.Rotation}.";

        /// <summary>
        /// True if any bit of flag is present in the requested set.
        /// </summary>
        private bool HasFlag(GridCheck requestedCheck, GridCheck flag) => (requestedCheck & flag) != 0;

        /// <summary>
        /// Returns null instead of reading outside the map; the model overload of CanPlaceOnGrid
        /// treats that as a failure.
        /// </summary>
        private Field TransformField(IMapObjectModel model, Vector2Int field, int x, int y, int rotation)
        {
            var vec = model.TransformField(x, y, rotation);
            var localField = field + vec;

            return !Fields.InBounds(localField) ? null : Fields.Get(localField);
        }

        private Field TransformField(IMapObject mapObject, int localX, int localY, int rotation)
            => Fields.Get(mapObject.Field + mapObject.TransformField(localX, localY, rotation));

        public bool InBounds(int x, int y) => Fields.InBounds(x, y);

        public bool InBounds(Vector2Int field) => Fields.InBounds(field.x, field.y);

        /// <summary>
        /// Casts truncate toward zero, so world x in [3, 4) maps to column 3, and values in (-1, 0)
        /// also become 0 and count as in bounds.
        /// </summary>
        public bool InBounds(Vector3 position) => Fields.InBounds((int)position.x, (int)position.z);

        /// <summary>
        /// No bounds check: out-of-range coordinates throw from the array.
        /// </summary>
        public bool IsFieldEmpty(int x, int y) => grid[x, y] == null;

        public bool IsFieldEmpty(Vector2Int field) => IsFieldEmpty(field.x, field.y);

        public bool IsFieldEmpty(Field field) => IsFieldEmpty(field.X, field.Y);

        /// <summary>
        /// Writes the object into cells start + (localX, localY) over Size, using BlocksField at
        /// the object's current rotation. With assertions on, each blocking cell must be empty and
        /// accepted by the object.
        /// </summary>
        public void PlaceOnGrid(IMapObject mapObject)
        {
            var start = mapObject.Field;

            for (var localX = 0; localX < mapObject.Size.x; localX++)
            for (var localY = 0; localY < mapObject.Size.y; localY++)
            {
                var x = start.x + localX;
                var y = start.y + localY;

                if (mapObject.BlocksField(localX, localY, mapObject.Rotation))
                {
                    if (DebugModes.Assertions) AssertGridCheck(mapObject, GridCheck.Grid | GridCheck.Self, new Vector2Int(x, y));

                    grid[x, y] = mapObject;
                    // Traversable objects still occupy the grid but leave their nodes at the
                    // default tag.
                    SetHardTerrain(x, y, !mapObject.IsTraversable);
                }
            }
        }

        /// <summary>
        /// Must see the same Field, Size and Rotation as at placement, or different cells are
        /// cleared. Cleared cells go back to the default tag whatever they held before.
        /// </summary>
        public void RemoveFromGrid(IMapObject mapObject)
        {
            var start = mapObject.Field;

            for (var localX = 0; localX < mapObject.Size.x; localX++)
            for (var localY = 0; localY < mapObject.Size.y; localY++)
            {
                var x = start.x + localX;
                var y = start.y + localY;

                if (mapObject.BlocksField(localX, localY, mapObject.Rotation))
                {
                    grid[x, y] = null;
                    SetHardTerrain(x, y, false);
                }
            }
        }

        public IMapObject GetObjectOn(Vector2Int pos) => GetObjectOn(pos.x, pos.y);

        /// <summary>
        /// Off the map this returns null. An empty cell returns its ore if there is one, otherwise
        /// the Field itself, so a non-null result does not mean an object is placed; IsFieldEmpty
        /// tells that.
        /// </summary>
        public IMapObject GetObjectOn(int x, int y)
        {
            if (x < 0 || x >= Fields.width || y < 0 || y >= Fields.height) return null;

            var found = grid[x, y];
            if (found == null)
                return Serviceable.OreService.HasOre(x, y)
                    ? Serviceable.OreService.GetOre(x, y)
                    : Fields.Get(x, y);

            return found;
        }

        private void SetHardTerrain(int x, int y, bool isHard)
        {
            var node = AstarPath.active.GetNearest(new Vector3(x, 0, y) + filedCenterOffset).node;
            // A null node, meaning no graph there, is skipped without error.
            if (node != null) node.Tag = isHard ? blockingObjectsTag : defaultTag;
        }

        public void SetTraversable(int x, int y, bool traversable)
        {
            var node = AstarPath.active.GetNearest(new Vector3(x, 0, y) + filedCenterOffset).node;
            // Walkable is separate from the tag set by placement, and both can apply to the same
            // node.
            if (node != null) node.Walkable = traversable;
        }

        public void SetTraversable(Vector2Int field, bool traversable) => SetTraversable(field.x, field.y, traversable);

        public void SetTraversable(List<Vector2Int> fields, bool traversable)
        {
            foreach (var field in fields) SetTraversable(field.x, field.y, traversable);
        }

        public bool IsTraversable(int x, int y)
        {
            var node = AstarPath.active.GetNearest(new Vector3(x, 0, y) + filedCenterOffset).node;
            // False both when no node is found and when the node is unwalkable.
            return node is { Walkable: true };
        }

        public bool IsTraversable(Vector2Int field) => IsTraversable(field.x, field.y);
    }
}
