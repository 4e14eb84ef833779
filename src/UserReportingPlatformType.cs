/*
 * Serializable enum choosing Default or Async user reporting.
 */
using UnityEngine;
using Unity.VisualScripting;
using System;

[Serializable]
public enum UserReportingPlatformType
{
    Default,
    Async
}
