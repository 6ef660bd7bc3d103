/*
 * Sends diagnostic messages both to trace listeners and to the Windows Application event log under
 * one shared source name. Each public method writes a severity-prefixed line to Trace, then passes
 * the unprefixed text to one private writer, which creates the event source if it is missing.
 */
using System;
using System.Diagnostics;

namespace ETrzbyServer
{
    internal static class EventLogger
    {
        internal static string EventSource = "ETrzbyServer";

        private static void WriteEntry(string message, EventLogEntryType type)
        {
            // Checked on every write, so the source is created in the Application log before its
            // first entry.
            if (!EventLog.SourceExists(EventSource))
            {
                EventLog.CreateEventSource(EventSource, "Application");
            }

            EventLog.WriteEntry(EventSource, message, type);
        }

        public static void LogException(Exception ex)
        {
            // ToString carries the type, message and stack trace; this is the only trace line
            // without a prefix.
            Trace.WriteLine(ex.ToString());

            WriteEntry(ex.ToString(), EventLogEntryType.Error);
        }

        public static void LogError(string error)
        {
            Trace.WriteLine("Error: " + error);

            WriteEntry(error, EventLogEntryType.Error);
        }

        public static void LogWarning(string warning)
        {
            Trace.WriteLine("Warning: " + warning);

            WriteEntry(warning, EventLogEntryType.Warning);
        }

        public static void LogInfo(string information)
        {
            Trace.WriteLine("Information: " + information);

            WriteEntry(information, EventLogEntryType.Information);
        }
    }
}
