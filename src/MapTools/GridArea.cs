/*
 * Shows a circular area of grid cells. The meshes are built on the first Show from the cells
 * within the radius, and each later Show only moves and activates the object.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.MapTools
{
    public class GridArea : GameMB
    {
        [SerializeField]
        MeshGridShapeWithEdgesGenerator[] meshes;

        /// <summary>
        /// Once true, Show no longer rebuilds, so a later Show with a different radius reuses the
        /// first shape unless SetUp is called again directly.
        /// </summary>
        bool ready;

        public void Show(float radius, Vector3 position)
        {
            if (!ready)
            {
                SetUp(radius);
            }

            // Show sets the world position, while UpdatePositon sets the local position.
            transform.position = position;
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        public void SetUp(float radius)
        {
            foreach (var mesh in meshes)
            {
                // GetFieldsInArea runs once per mesh, so each mesh gets its own freshly built
                // list.
                mesh.Create(GetFieldsInArea(radius));
            }

            ready = true;
        }

        /// <summary>
        /// Scans a square of integer cells and keeps those closer than radius to
        /// Constants.MinusFieldCenter. For radius 1.5, min is -2 and max is 2, so x and y each run
        /// from -2 to 1; the upper bound is exclusive.
        /// </summary>
        List<Vector2Int> GetFieldsInArea(float radius)
        {
            List<Vector2Int> res = new List<Vector2Int>();

            int min = Mathf.FloorToInt(-radius);
            int max = Mathf.CeilToInt(radius);

            for (int x = min; x < max; x++)
            {
                for (int y = min; y < max; y++)
                {
                    if (Vector2.Distance(Constants.MinusFieldCenter, new Vector2(x, y)) < radius)
                    {
                        res.Add(new Vector2Int(x, y));
                    }
                }
            }

            return res;
        }

        public void UpdatePositon(Building building)
        {
            UpdatePositon(building.Center);
        }

        public void UpdatePositon(Vector3 position)
        {
            transform.localPosition = position;
        }

        void EditorSetUp()
        {
            this.EnsureArray(meshes, out meshes);
        }
    }
}
