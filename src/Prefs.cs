/*
 * Holds the string keys for stored preference entries as mutable static fields.
 */
using UnityEngine;

public static class Prefs
{
    public static string ClientPrefs      = "ClientPrefs";
    public static string BuildingsKeybinds = "BuildingsKeybinds_v1";
    public static string InputConfig = "InputConfig";
    public static string TwitchPrefs = "TwitchPrefs_v1";
}
