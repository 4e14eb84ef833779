/*
 * Exposes the pointer position as a reactive Vector3 property.
 */
using UniRx;
using UnityEngine;

namespace Rendania.Services.World {
  public interface IWorldInputService : IService {
    ReactiveProperty<Vector3> PointerPosition { get; }
  }
}
