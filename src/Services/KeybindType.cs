/*
 * Names of bindable input actions, including three mouse buttons, cancel and pause.
 */
namespace Rendania.Services {
  public enum KeybindType {
    InputModifierMore,
    InputModifierAlternative,
    ResetRecipesPopup,
    RemovalButton,
    LMB,
    RMB,
    MMB,
    Cancel,
    Pause
  }
}
