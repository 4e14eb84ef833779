/*
 * Tags the source of a reputation change; Other is the default zero value.
 */
namespace Rendania.Services {
  public enum ReputationChangeSource {
    Other,
    Order,
    Resolve,
    Relics
  }
}
