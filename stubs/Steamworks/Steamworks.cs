// Stand-in for the Steam platform client (Steamworks, as Steamworks.NET binds it) and the project's SteamManager: no Steam
// client runs here, so the manager never initializes and the game's own no-Steam path runs. Calls that need the client
// report failure, callbacks are never delivered and the overlay does not open.
using System;
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t appId)
        {
            m_GameID = appId.m_AppId;
        }

        public static explicit operator ulong(CGameID id) => id.m_GameID;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public enum EFloatingGamepadTextInputMode
    {
        k_EFloatingGamepadTextInputModeModeSingleLine,
        k_EFloatingGamepadTextInputModeModeMultipleLines,
        k_EFloatingGamepadTextInputModeModeNumeric
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None
    }

    public static class SteamAPI
    {
        /// <summary>Delivers the client's pending callbacks; with no client there are none.</summary>
        public static void RunCallbacks()
        {
        }
    }

    /// <summary>A registration for one kind of client callback; with no client it is never called.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>();
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => throw NotRunning();

        public static bool IsSteamRunningOnSteamDeck() => false;

        public static bool ShowFloatingGamepadTextInput(EFloatingGamepadTextInputMode mode, int textFieldXPosition,
            int textFieldYPosition, int textFieldWidth, int textFieldHeight) => false;

        internal static InvalidOperationException NotRunning() => new InvalidOperationException("The Steam client is not running.");
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName) => false;

        public static bool StoreStats() => false;
    }

    public static class SteamFriends
    {
        /// <summary>Opens the store page in the client's overlay; with no client nothing opens.</summary>
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
        }
    }
}

/// <summary>Starts the Steam client connection on its object; no client runs here, so it stays uninitialized.</summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
