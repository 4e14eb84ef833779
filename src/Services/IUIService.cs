namespace Rendania.Services {
  /// <summary>
  ///   Manages the visibility of UI elements such as HUD, UI and Tooltips.
  /// </summary>
  public interface IUIService : IService {
    /// <summary>
    /// Visibility is held per owner, so each owner that switches an element off must later switch
    /// it back on.
    /// </summary>
    void SwitchUI(object owner, bool isLocked);
    void SwitchHUD(object owner, bool isLocked);
    void SwitchWorldUI(object owner, bool isLocked);
    void SwitchTooltips(object owner, bool isLocked);
    void SwitchWorldTooltips(object owner, bool isLocked);
  }
}
