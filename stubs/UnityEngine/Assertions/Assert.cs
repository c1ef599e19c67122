// Stand-in for Unity's UnityEngine.Assertions (src/ imports the namespace): a failed assertion is logged as Unity does.
namespace UnityEngine.Assertions
{
    /// <summary>
    /// These checks always run, unlike Unity's Assert methods, which are compiled out unless
    /// UNITY_ASSERTIONS is defined.
    /// </summary>
    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message)
        {
            if (raiseExceptions) throw new AssertionException("Assertion failed", message);
            Debug.Assert(false, "Assertion failed" + (message != null ? ": " + message : ""));
        }

        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail(message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail(message); }
        public static void IsNull(Object value, string message = null) { if (value != null) Fail(message); }
        public static void IsNotNull(Object value, string message = null) { if (value == null) Fail(message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail(message); }
    }

    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(message + (userMessage != null ? ": " + userMessage : "")) { }
    }
}
