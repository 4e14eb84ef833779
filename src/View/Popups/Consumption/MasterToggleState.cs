namespace Rendania.View.Popups.Consumption
{
  /// <summary>
  /// State of a three-state checkbox: nothing, everything, or only part of its group is on.
  /// </summary>
  public enum MasterToggleState
  {
    None,
    All,
    Mixed
  }
}
