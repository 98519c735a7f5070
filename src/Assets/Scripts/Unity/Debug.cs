/*
 * Logging wrappers that pass through two gates before reaching Unity's logger: the compiler drops
 * every call unless UNITY_EDITOR is defined, and at run time a message prints only while
 * isDebugBuild is true. The format overloads build the text with string.Format before logging, so
 * a malformed format string throws at the call.
 */
using System.Diagnostics;
using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    ///     Provides additional condition dependent logging methods.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// Each method below uses this symbol, and argument expressions at removed call sites are
        /// not evaluated either.
        /// </summary>
        private const string ConditionalSymbol = "UNITY_EDITOR";

        [Conditional(ConditionalSymbol)]
        public static void Log(string messageFormat, params object[] additionalParams)
        {
            if (UnityEngine.Debug.isDebugBuild)
                UnityEngine.Debug.Log(string.Format(messageFormat, additionalParams));
        }

        [Conditional(ConditionalSymbol)]
        public static void Log(object obj)
        {
            if (UnityEngine.Debug.isDebugBuild)
                UnityEngine.Debug.Log(obj);
        }

        [Conditional(ConditionalSymbol)]
        public static void LogWarning(string messageFormat, params object[] additionalParams)
        {
            if (UnityEngine.Debug.isDebugBuild)
                UnityEngine.Debug.LogWarning(string.Format(messageFormat, additionalParams));
        }

        [Conditional(ConditionalSymbol)]
        public static void LogError(string messageFormat, params object[] additionalParams)
        {
            if (UnityEngine.Debug.isDebugBuild)
                UnityEngine.Debug.LogError(string.Format(messageFormat, additionalParams));
        }
    }
}
