// Stand-in for the engine's Addressables resource manager (UnityEngine.ResourceManagement.AsyncOperations): handles to
// asynchronous loads that complete once, with a result or an error, and call back whoever waits on them.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>The shared state of one operation; handles are copies that point at it.</summary>
    internal sealed class LoadOperation
    {
        readonly List<(Delegate callback, Action run)> callbacks = new List<(Delegate, Action)>();

        public object Result;
        public AsyncOperationStatus Status;
        public Exception OperationException;

        public bool IsDone => Status != AsyncOperationStatus.None;

        public void Complete(object result, Exception error)
        {
            if (IsDone)
                return;
            Result = result;
            OperationException = error;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            var toRun = callbacks.ToArray();
            callbacks.Clear();
            foreach (var c in toRun)
                c.run();
        }

        /// <summary>A callback added after completion runs at once.</summary>
        public void AddCallback(Delegate callback, Action run)
        {
            if (callback == null)
                return;
            if (IsDone)
                run();
            else
                callbacks.Add((callback, run));
        }

        public void RemoveCallback(Delegate callback)
        {
            var i = callbacks.FindIndex(c => Equals(c.callback, callback));
            if (i >= 0)
                callbacks.RemoveAt(i);
        }
    }

    public struct AsyncOperationHandle
    {
        internal readonly LoadOperation op;

        public bool IsValid() => op != null;
        public bool IsDone => op.IsDone;
        public AsyncOperationStatus Status => op.Status;
        public Exception OperationException => op.OperationException;
        public object Result => op.Result;
        /// <summary>
        /// In this stub progress is 0 until the operation completes and then 1, while Addressables
        /// reports progress values in between.
        /// </summary>
        public float PercentComplete => op.IsDone ? 1f : 0f;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                var handle = this;
                op.AddCallback(value, () => value(handle));
            }
            remove => op.RemoveCallback(value);
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly LoadOperation op;

        internal AsyncOperationHandle(LoadOperation op)
        {
            this.op = op;
        }

        public bool IsValid() => op != null;
        public bool IsDone => op.IsDone;
        public AsyncOperationStatus Status => op.Status;
        public Exception OperationException => op.OperationException;
        public TObject Result => op.Result is TObject result ? result : default;
        /// <summary>
        /// As in the untyped handle, this stub reports only 0 or 1, where Addressables reports
        /// progress in between.
        /// </summary>
        public float PercentComplete => op.IsDone ? 1f : 0f;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                var handle = this;
                op.AddCallback(value, () => value(handle));
            }
            remove => op.RemoveCallback(value);
        }
    }
}
