/*
 * Declares an empty game component with no fields or behaviour.
 */
namespace Rendania.Buildings.UI {
    public class DepositsOverlaysManager : GameMB {

    }
}
