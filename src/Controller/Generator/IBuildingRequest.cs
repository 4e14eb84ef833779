using Rendania.Buildings;

namespace Rendania.Controller.Generator
{
    /// <summary>
    /// One interactive placement of a building model, driven by the buildings panel.
    /// </summary>
    public interface IBuildingRequest
    {
        BuildingModel Model { get; }
        void SetUp();
        void Update();
        void Dispose();
        string GetConstructionText();
    }
}
