// Stand-in for the engine (UnityEngine.Assertions): a failed assertion throws AssertionException, as the engine's
// do by default (with raiseExceptions cleared it only logs the assertion message).
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        readonly string m_UserMessage;
        public AssertionException(string message, string userMessage) : base(message) { m_UserMessage = userMessage; }
        public override string Message => m_UserMessage == null ? base.Message : base.Message + "\n" + m_UserMessage;
    }

    /// <summary>
    /// Every assertion here always runs. In Unity the Assert methods carry
    /// Conditional("UNITY_ASSERTIONS"), so a build without that symbol drops the calls and never
    /// evaluates their arguments.
    /// </summary>
    public static class Assert
    {
        public static bool raiseExceptions = true;

        static void Fail(string message, string userMessage)
        {
            var e = new AssertionException(message, userMessage);
            if (raiseExceptions) throw e;
            Debug.LogAssertion(e.Message);
        }

        public static void IsTrue(bool condition) => IsTrue(condition, null);
        public static void IsTrue(bool condition, string message)
        {
            if (!condition) Fail("Value was False\nExpected: True", message);
        }
        public static void IsFalse(bool condition) => IsFalse(condition, null);
        public static void IsFalse(bool condition, string message)
        {
            if (condition) Fail("Value was True\nExpected: False", message);
        }

        static bool IsNullish(object value) => value == null || (value is Object o && o == null);
        public static void IsNull<T>(T value) where T : class => IsNull(value, null);
        public static void IsNull<T>(T value, string message) where T : class
        {
            if (!IsNullish(value)) Fail($"{value} should be null.", message);
        }
        public static void IsNotNull<T>(T value) where T : class => IsNotNull(value, null);
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            if (IsNullish(value)) Fail("Value was Null\nShould not be Null", message);
        }

        public static void AreEqual<T>(T expected, T actual, string message) => AreEqual(expected, actual, message, EqualityComparer<T>.Default);
        public static void AreEqual<T>(T expected, T actual, string message, IEqualityComparer<T> comparer)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T))) { AreEqual(expected as Object, actual as Object, message); return; }
            if (!comparer.Equals(actual, expected)) Fail($"Values are not equal.\nExpected: {expected} == {actual}", message);
        }
        public static void AreEqual(Object expected, Object actual, string message)
        {
            if (actual != expected) Fail($"Values are not equal.\nExpected: {expected} == {actual}", message);
        }
        public static void AreNotEqual<T>(T expected, T actual, string message) => AreNotEqual(expected, actual, message, EqualityComparer<T>.Default);
        public static void AreNotEqual<T>(T expected, T actual, string message, IEqualityComparer<T> comparer)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T))) { AreNotEqual(expected as Object, actual as Object, message); return; }
            if (comparer.Equals(actual, expected)) Fail($"Values are equal.\nExpected: {expected} != {actual}", message);
        }
        public static void AreNotEqual(Object expected, Object actual, string message)
        {
            if (actual == expected) Fail($"Values are equal.\nExpected: {expected} != {actual}", message);
        }
    }
}
