/*
 * Alert levels whose values rise from None through Info and Warning to Critical, so they can be
 * compared numerically.
 */
namespace Rendania.Services.Monitors {
  public enum AlertSeverity {
    None,
    Info,
    Warning,
    Critical
  }
}
