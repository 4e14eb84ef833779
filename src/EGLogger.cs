/*
 * Buffers tagged log lines ([L], [W], [Er], [Ex]), each stamped with Time.time, in one in-memory
 * StringBuilder; errors and exceptions also raise OnError. Once the buffer passes ClearCapacity it
 * is wiped whole, so older lines are lost rather than trimmed. Send only appends the version,
 * time, device model and OS to the buffer.
 */
using System;
using System.Text;
using UnityEngine;

public static class EGLogger
{
    /// <summary>
    /// The initial capacity sits above ClearCapacity, which leaves room for entries appended after
    /// a check that found the length just under the limit.
    /// </summary>
    private const int MaxCapacity = 1010000;
    private const int ClearCapacity = 1000000;
    
    private static StringBuilder builder = new StringBuilder(MaxCapacity);

    public static Action OnError { get; set; }

    public static void Info(object obj)
    {
        CheckBuilderSize();
        builder.AppendFormat("[L] {0} {1} \n", Time.time, obj);
    }
    
    public static void Warning(object obj)
    {
        CheckBuilderSize();
        builder.AppendFormat("[W] {0} {1} \n", Time.time, obj);
    }
    
    public static void Error(object obj)
    {
        CheckBuilderSize();
        builder.AppendFormat("[Er] {0} {1} \n", Time.time, obj);
        OnError?.Invoke();
    }

    public static void Exception(Exception exc)
    {
        CheckBuilderSize();
        builder.AppendFormat("[Ex] {0} {1} \n", Time.time, exc);
        OnError?.Invoke();
    }

    static void CheckBuilderSize()
    {
        // The check runs before each append, so the buffer can exceed ClearCapacity by one entry.
        if (builder.Length > ClearCapacity)
        {
            builder.Length = 0;
        }
    }

    public static void Send()
    {
        AddSystemInfo();
    }

    static string GetName()
    {
        return DateTime.UtcNow.ToString("dd_MMM_HH_mm_ss") + ".txt";
    }

    static void AddSystemInfo()
    {
        builder.AppendLine();
        builder.AppendLine("# version: " + Application.version);
        builder.AppendLine("# date: " + System.DateTime.Now.ToString("yy-MM-dd HH:mm:ss:ffff"));
        builder.AppendLine("# model: " + SystemInfo.deviceModel);
        builder.AppendLine("# system: " + SystemInfo.operatingSystem);
    }
}
