using UnityEngine;

namespace Rendania.View.Options
{
    /// <summary>
    /// Keeps the graphics level rule but, instead of deactivating the GameObject, switches an
    /// ActivationLock held by this component, locking it whenever the object should be hidden.
    /// </summary>
    public class LockableGraphicsLevelObject : GraphicsLevelObject
    {
        [SerializeField] ActivationLock activation;

        protected override void Adjust()
        {
            activation.SwitchLock(this, !ShouldBeActive());
        }

        void EditorSetUp()
        {
            this.EnsureComponent(activation, out activation);
        }
    }
}
