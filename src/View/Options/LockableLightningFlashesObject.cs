using UnityEngine;

namespace Rendania.View.Options
{
    /// <summary>
    /// Follows the lightning flashes option through an ActivationLock instead of SetActive, locking
    /// with this component as the key whenever flashes are turned off.
    /// </summary>
    public class LockableLightningFlashesObject : LightningFlashesObject
    {
        [SerializeField] ActivationLock activation;

        protected override void Adjust()
        {
            activation.SwitchLock(this, !ClientPrefsService.LightningFlashes.Value);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(activation, out activation);
        }
    }
}
