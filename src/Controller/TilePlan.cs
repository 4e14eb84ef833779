/*
 * Shows or hides one road marker tile at a grid-snapped world position.
 */
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public class TilePlan : GameMB
    {
        public void SetUp(Pathfinding.GraphNode graphNode)
        {
            // Takes the pathfinding node position, snaps it to the grid and shows the marker
            // there.
            transform.position = ((Vector3) graphNode.position).RoundToGrid();
            SetActive(true);
        }

        public void SetUp(Vector2Int pos)
        {
            transform.position = pos.ToWorld();
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }
    }
}
