/*
 * Contract for construction visuals: set up once for a footprint size, then fed progress updates,
 * then disposed.
 */
using System;
using UnityEngine;

namespace Rendania.Buildings {
public abstract class ConstructionAnimator : GameMB, IDisposable {
    public abstract bool IsReady { get; }
    public abstract void SetUpBuildingProcess(Vector2Int size);
    public abstract void UpdateProgress(float buildingProgress, bool isActive);
    public abstract void Dispose();
}
}
