// Stand-in for the game engine's UnityEngine.Assertions.Assert: failed assertions throw (raiseExceptions) or log.
using System;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions = true;

        private static void Fail(string message, string userMessage)
        {
            string text = string.IsNullOrEmpty(userMessage) ? message : userMessage + "\n" + message;
            if (raiseExceptions)
            {
                throw new AssertionException(message, userMessage);
            }
            Debug.LogAssertion(text);
        }

        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value) { IsNull(value, null); }

        public static void IsNull(object value, string message)
        {
            if (!(value is Object o ? o == null : value == null))
            {
                Fail("Value was not Null", message);
            }
        }

        public static void IsNotNull(object value) { IsNotNull(value, null); }

        public static void IsNotNull(object value, string message)
        {
            if (value is Object o ? o == null : value == null)
            {
                Fail("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }

        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!Equals(expected, actual))
            {
                Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
            }
        }

        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }

        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (Equals(expected, actual))
            {
                Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
            }
        }
    }

    public class AssertionException : Exception
    {
        private readonly string m_UnityMessage;

        public AssertionException(string message, string userMessage) : base(message)
        {
            m_UnityMessage = userMessage;
        }

        public override string Message
        {
            get { return m_UnityMessage == null ? base.Message : base.Message + "\n" + m_UnityMessage; }
        }
    }
}
