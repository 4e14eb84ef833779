/*
 * Declares map pointer and selection state. The raw and rounded pointer positions and the hovered
 * and picked IMapObject are reactive properties, next to the focus, unfocus, pick and focus calls.
 */
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public interface IGameInputService : IGameService, IService
    {
        ReactiveProperty<Vector3> PointerPosition { get; }
        ReactiveProperty<Vector3> PointerRoundedPosition { get; }
        ReactiveProperty<IMapObject> MouseoverObject { get; }
        ReactiveProperty<IMapObject> PickedObject { get; }

        void ObjectFocused(IMapObject mapObject);
        void ObjectUnfocused(IMapObject mapObject);
        void Pick(IMapObject mapObject);
        void Focus(IMapObject mapObject, bool pick = true);
    }
}
