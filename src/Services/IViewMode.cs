/*
 * View-mode contract with start and exit hooks and a cancellable flag; HandleInput maps a
 * ModeInput to an IViewMode.
 */
namespace Rendania.Services {
  public interface IViewMode {
    bool CanBeCancelled { get; }
    void OnStart();
    void OnExit();
    IViewMode HandleInput(ModeInput input);
  }
}
