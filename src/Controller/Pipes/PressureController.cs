/*
 * Declares an empty game component in the pipes controller namespace.
 */
using Rendania.Buildings;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Pipes {

public class PressureController : GameMB {

}

}
