/*
 * Keeps this object active only while no lock is held, and re-applies that whenever the lock state
 * is validated.
 */
using UnityEngine;

namespace Rendania.View
{
public class ActivationLock : LockableMB
{
    protected override void ValidateLock()
    {
        SetActive(!IsLocked());
    }
}
}
