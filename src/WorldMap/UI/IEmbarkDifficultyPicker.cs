using System;
using Rendania.Model;

namespace Rendania.WorldMap.UI {

/// <summary>
/// A difficulty picker that the embark screen sets up for a field.
/// </summary>
public interface IEmbarkDifficultyPicker {
    void SetUp(WorldField field, Action<DifficultyModel> callback);
    DifficultyModel GetPickedDifficulty();
}
}
