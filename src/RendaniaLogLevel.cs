/*
 * Log levels valued None = 0 through All = 4 in declaration order.
 */
using UnityEngine;
using UnityEngine.UI;

public enum RendaniaLogLevel
{
    None,
    Error,
    Warning,
    Info,
    All
}
