// Stand-in for Firebase Analytics (Firebase.Analytics), an analytics service: each event is logged
// as "firebase: <name> <parameter>=<value>...".
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Event names are not checked here, while Firebase rejects event names that break its
        /// naming rules.
        /// </summary>
        public static void LogEvent(string name) => Debug.Log("firebase: " + name);
        public static void LogEvent(string name, string parameterName, long parameterValue) => Log(name, parameterName, parameterValue);
        public static void LogEvent(string name, string parameterName, double parameterValue) => Log(name, parameterName, parameterValue);
        public static void LogEvent(string name, string parameterName, string parameterValue) => Log(name, parameterName, parameterValue);
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Debug.Log("firebase: " + name + string.Concat(System.Array.ConvertAll(parameters, p => " " + p.Name + "=" + p.Value)));

        static void Log(string name, string parameterName, object value) =>
            Debug.Log("firebase: " + name + " " + parameterName + "=" + System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
    }

    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        internal string Name { get; }
        internal string Value { get; }
    }
}
