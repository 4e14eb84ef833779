/*
 * Pairs a target rotation with the subscription that turns toward it, so disposing the command
 * stops the turning.
 */
using System;
using UnityEngine;

namespace Rendania.Controller
{
    public class LookAtCommand : IDisposable
    {
        public readonly IDisposable routine;

        public readonly Quaternion target;

        public LookAtCommand(Quaternion target, IDisposable routine)
        {
            this.target = target;
            this.routine = routine;
        }

        public void Dispose()
        {
            routine.Dispose();
        }
    }
}
