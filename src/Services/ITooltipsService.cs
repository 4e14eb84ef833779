namespace Rendania.Services {
  /// <summary>
  ///   Registers and supplies instances of tooltips
  /// </summary>
  public interface ITooltipsService : IService {
    /// <summary>
    /// Tooltips are keyed by their type T, so Get&lt;T&gt; returns whatever instance was registered
    /// under that type.
    /// </summary>
    void Register<T>(T tooltip);
    void Unregister<T>(T tooltip);
    T Get<T>();
  }
}
