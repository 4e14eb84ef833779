/*
 * One console command that calls NewcomersService.DebugNewcomersArrival.
 */
using System.Security.Authentication;
using Rendania.Model;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    public class NewcomersRuntimeTools : Serviceable
    {
        [Command("newcomers.forceTraderArrival")]
        public static void ForceTraderArrival()
        {
            NewcomersService.DebugNewcomersArrival();
        }
    }
}
