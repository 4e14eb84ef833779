// Stand-in for Quantum Console (QFSW.QC), the in-game developer console: [Command] marks a static method or property as a
// console command. There is no console window and no command line: opening and closing only raise the console's events.
using System;
using UnityEngine;

namespace QFSW.QC
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public string Alias { get; }
        public string Description { get; }

        public CommandAttribute(string alias, string description = "")
        {
            Alias = alias;
            Description = description;
        }
    }

    public class QuantumConsole : MonoBehaviour
    {
        bool isActive;

        public event Action OnActivate;
        public event Action OnDeactivate;

        /// <summary>Runs a line typed into the console.</summary>
        public void InvokeCommand(string commandString) => Debug.Log("Unknown command: " + commandString);

        public void Toggle()
        {
            isActive = !isActive;
            (isActive ? OnActivate : OnDeactivate)?.Invoke();
        }
    }
}
