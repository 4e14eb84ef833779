/*
 * Empty marker component that the scaffolding animator fetches from each spawned piece.
 */
using UnityEngine;

namespace Rendania.Buildings {
public class ConstructionScaffolding : MonoBehaviour {

}
}
