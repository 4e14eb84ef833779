/*
 * Shows the part prefab chosen for a kit by instantiating it under this transform once the kit has
 * a completed index.
 */
using UnityEngine;

namespace Rendania.Buildings
{
    public class SealKitView : GameMB
    {
        GameObject current;

        public void SetUp(SealKitState state, SealKitModel model)
        {
            // After a prefab exists, further calls do nothing. While the kit is unsolved, current
            // stays null and the next call checks again.
            if (current != null)
                return;

            current = GetCurrent(state, model);
            Activate();
        }

        GameObject GetCurrent(SealKitState state, SealKitModel model)
        {
            if (state.completedIndex < 0)
                return null;
            return Instantiate(model.parts[state.completedIndex].prefab, transform);
        }
    }
}
