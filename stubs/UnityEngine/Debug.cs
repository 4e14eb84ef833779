// Stand-in for the engine (UnityEngine): logging to the console and the engine's assertions.
using System;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // a development build: the running program was built without optimizations
        public static bool isDebugBuild => Assembly.GetEntryAssembly()?.GetCustomAttribute<DebuggableAttribute>()?.IsJITOptimizerDisabled ?? false;

        /// <summary>
        /// The context argument is ignored here, while Unity uses it to link the console entry to
        /// that object. Lines go to standard output or standard error instead of the engine's log.
        /// </summary>
        static void Write(LogType type, object message, Object context = null)
        {
            var text = message is string s ? s : message?.ToString() ?? "Null";
            var line = type == LogType.Log ? text : $"[{type}] {text}";
            if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(line);
            else Console.Error.WriteLine(line);
            Application.RaiseLog(text, type == LogType.Exception ? (message as Exception)?.StackTrace ?? "" : "", type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);
    }
}
