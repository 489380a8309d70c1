// Plain stand-in for the Firebase Analytics SDK (Firebase.Analytics): every call prints one line
// "[analytics] ..." and is kept in FirebaseAnalytics.Logged for a host or test to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name, Value;
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public override string ToString() => Name + "=" + Value;
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Host-facing: every line sent, in order (without the "[analytics] " prefix).</summary>
        public static readonly List<string> Logged = new List<string>();

        static void Send(string line)
        {
            Logged.Add(line);
            Console.WriteLine("[analytics] " + line);
        }

        public static void LogEvent(string name, params Parameter[] parameters) =>
            Send(("event " + name + " " + string.Join(" ", (parameters ?? new Parameter[0]).Select(p => p.ToString()))).TrimEnd());
        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Send("event " + name + " " + parameterName + "=" + parameterValue);
        public static void SetCurrentScreen(string screenName, string screenClass) =>
            Send("screen " + screenName + " " + screenClass);
        public static void SetUserProperty(string name, string property) =>
            Send("user " + name + "=" + property);
    }
}
