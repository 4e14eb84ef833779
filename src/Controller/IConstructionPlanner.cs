/*
 * Planner contract: SetUp, Cancel, and the list of planned grid positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Controller
{
	public interface IConstructionPlanner
	{
		public void SetUp();

		public void Cancel();

		public List<Vector2Int> GetPositions();
	}
}
