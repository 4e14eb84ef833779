/*
 * Base component whose lock state is the list of objects currently holding it; it counts as locked
 * while any principal remains. Lock ignores duplicates and Release removes one entry. Both call
 * ValidateLock so that subclasses can react to the new state.
 */
using System.Collections.Generic;

namespace Rendania.View {
	
	public abstract class LockableMB : GameMB, ILockable {

		readonly List<object> locks = new List<object>();


		public void Lock(object principal) {
			
			if (locks.Contains(principal)) {
				return;
			}
			if (DebugModes.DeepLogs) {
				LogInfo($"Lock {principal}");
			}
			
			locks.Add(principal);
			
			ValidateLock();
		}

		public virtual void Release(object principal) {
			if (DebugModes.DeepLogs) {
				LogInfo($"Release {principal}");
			}
			locks.Remove(principal);
			
			ValidateLock();
		}

		public void SwitchLock(object principal, bool shouldLock) {
			if (shouldLock) {
				Lock(principal);
			}
			else {
				Release(principal);
			}
		}

		public bool IsLocked() {
			return locks.Count > 0;
		}

		protected void ResetLock() {
			locks.Clear();
		}


		protected virtual void ValidateLock() { }

	}
}
