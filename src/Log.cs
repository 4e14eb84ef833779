/*
 * Thin wrappers over Unity's Debug logging that pass along an optional context object, which the
 * Unity console uses to point to the related object.
 */
using System;
using UnityEngine;

public static class Log
{
    public static void Info(object obj, UnityEngine.Object context = null)
    {
        Debug.Log(obj, context);
    }
    
    public static void Warning(object obj, UnityEngine.Object context = null)
    {
        Debug.LogWarning(obj, context);
    }
    
    public static void Error(object obj, UnityEngine.Object context = null)
    {
        Debug.LogError(obj, context);
    }

    public static void Exception(Exception exc, UnityEngine.Object context = null)
    {
        Debug.LogException(exc, context);
    }
}
