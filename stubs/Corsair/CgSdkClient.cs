// Stand-in for Corsair's game SDK (Corsair.GameSDK), which drives the lighting of the player's Corsair devices: no device
// or device service is present here, so the handshake and every call that needs one fail with an error.
using System;

namespace Corsair.GameSDK
{
    public sealed class CgSdkClient
    {
        static CgSdkClient instance;

        CgSdkClient()
        {
        }

        public static CgSdkClient GetInstance() => instance ??= new CgSdkClient();

        public void PerformProtocolHandshake() => throw NoDevice();

        public bool RequestControl() => throw NoDevice();

        public bool SetGame(string gameName) => throw NoDevice();

        public bool SetState(string stateName) => throw NoDevice();

        public bool SetEvent(string eventName) => throw NoDevice();

        public bool ClearState(string stateName) => throw NoDevice();

        static InvalidOperationException NoDevice() => new InvalidOperationException("No Corsair device is connected.");
    }
}
