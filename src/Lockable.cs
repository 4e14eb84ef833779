using System.Collections.Generic;

namespace Rendania
{
    /// <summary>
    /// Plain-object counterpart of LockableMB: locked while any owner holds a lock. Each owner
    /// counts once, so one Release undoes any number of Lock calls from it.
    /// </summary>
    public class Lockable : ILockable
    {
        readonly HashSet<object> owners = new HashSet<object>();

        public void Lock(object owner) => owners.Add(owner);

        /// <summary>
        /// Releasing an owner that holds no lock does nothing.
        /// </summary>
        public void Release(object owner) => owners.Remove(owner);

        public void SwitchLock(object owner, bool locked)
        {
            if (locked)
                Lock(owner);
            else
                Release(owner);
        }

        public bool IsLocked() => owners.Count > 0;

        public bool HasLock(object owner) => owners.Contains(owner);
    }
}
