// Stand-in for Firebase.Analytics (Firebase Analytics SDK): logged events are kept in a static list.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Every event sent, in order. It is the service's record, so EngineHost.Reset and
        /// Restart keep it; a test clears it.
        /// </summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            lock (LoggedEvents)
                LoggedEvents.Add(new LoggedEvent(name, parameters ?? new Parameter[0]));
        }

        public class LoggedEvent
        {
            internal LoggedEvent(string name, Parameter[] parameters)
            {
                Name = name;
                Parameters = parameters;
            }

            public string Name { get; private set; }

            public Parameter[] Parameters { get; private set; }
        }
    }

    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
