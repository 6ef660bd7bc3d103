/*
 * Writes audit records into the Windows Application event log under one fixed source, and traces
 * each call. CreateEventLogSource registers that source if it is not there yet. LogJalralixAudit
 * turns an audit event and a success or failure flag into a log entry whose event ID is the audit
 * event's numeric value. Both methods use the same trace switch. A failed write is traced and
 * swallowed unless the developer app setting is "1", but a failure to create the source always
 * reaches the caller.
 */
using System;
using System.Configuration;
using System.Diagnostics;

using raldezo.Jalralix;

namespace raldezo
{
    public static class AuditEventlog
    {
        const string AUDIT_LOGNAME = "Application";
        const string AUDIT_SOURCE = "CGMPCDR";

        /// <summary>
        /// Trace switch named after the class in lower case. Its default value "1" turns tracing on
        /// unless configuration overrides it, and every trace line in the class is guarded by it.
        /// </summary>
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(AuditEventlog).Name.ToLowerInvariant(),
            @"Protokoluje rozhranni " + typeof(AuditEventlog).ToString(), "1");

        /// <summary>
        /// Typ události
        /// </summary>
        public enum EventType
        {
            /// <summary>
            /// Auditování úspěch
            /// </summary>
            AuditSuccess = 142,
            /// <summary>
            /// Auditování selhání
            /// </summary>
            AuditFailure = 140
        }

        /// <summary>
        /// Metoda pro registraci Source v eventlog s implicitními hodnotami
        /// </summary>
        public static void CreateEventLogSource()
        {
            // Uses the same source and log names that LogJalralixAudit writes with, so the
            // registered source and the written entries stay paired.
            CreateEventLogSource(AUDIT_SOURCE, AUDIT_LOGNAME);
        }

        /// <summary>
        /// Metoda pro zápis Jalralix událostí do event logu
        /// </summary>
        /// <param name="jalralixAuditEvent">Jalralix event</param>
        public static void LogJalralixAudit(AuditEventlog.EventType eventType, AuditEvent jalralixAuditEvent, string message)
        {
            // The entry trace puts "+" before the method name and the exit trace puts "-", the
            // same marker convention CreateEventLogSource uses.
            Trace.WriteLineIf(AuditEventlog.ssIntf.Enabled,
                string.Format("[{0}]|+{1}|{2}|{3}|{4}|{5}",
                    AuditEventlog.ssIntf.DisplayName,
                    "LogJalralixAudit",
                    DateTime.Now.ToString("o"),
                    jalralixAuditEvent.ToString(),
                    eventType,
                    message));

            try
            {
                // A new EventLog instance is created and disposed for each write; nothing is kept
                // between calls.
                using (EventLog eventlog = new EventLog(AUDIT_LOGNAME))
                {
                    eventlog.Source = AUDIT_SOURCE;
                    // The audit event's enum value becomes the entry's event ID; for example, an
                    // AuditEvent member with value 7 is logged as event 7.
                    var eventlogEventId = (int)jalralixAuditEvent;
                    EventLogEntryType entryType;
                    // The class's own EventType values are not the platform's EventLogEntryType
                    // values, so each one is mapped explicitly.
                    switch (eventType)
                    {
                        case AuditEventlog.EventType.AuditFailure:
                            entryType = EventLogEntryType.FailureAudit;
                            break;
                        case AuditEventlog.EventType.AuditSuccess:
                            entryType = EventLogEntryType.SuccessAudit;
                            break;
                        default:
                            // An undefined EventType, such as an integer cast to the enum, throws
                            // here, and the catch below handles it like any other write failure.
                            throw new InvalidOperationException(string.Format("Invalid case {0}", eventType));
                    }

                    eventlog.WriteEntry(message, entryType, eventlogEventId);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(AuditEventlog.ssIntf.Enabled,
                    string.Format("[{0}]|-{1}|{2}|{3}|{4}|{5}|{6}",
                        AuditEventlog.ssIntf.DisplayName,
                        "LogJalralixAudit.EX",
                        DateTime.Now.ToString("o"),
                        jalralixAuditEvent.ToString(),
                        eventType,
                        message,
                        ex));

                // The exception is rethrown only when the appSettings key "developer" is exactly
                // "1". A missing key gives null, so in normal runs a failed write is only traced
                // and the caller carries on.
                if ("1".Equals(ConfigurationManager.AppSettings["developer"]))
                {
                    throw;
                }
            }

            // This line runs both after a successful write and after a swallowed failure, so an
            // exit trace alone does not mean the entry was written.
            Trace.WriteLineIf(AuditEventlog.ssIntf.Enabled,
                string.Format("[{0}]|-{1}|{2}|{3}|{4}|{5}", AuditEventlog.ssIntf.DisplayName, "LogJalralixAudit", DateTime.Now.ToString("o"), jalralixAuditEvent.ToString(), eventType, message));
        }

        static void CreateEventLogSource(string auditSourceName, string auditLogName)
        {
            Trace.WriteLineIf(AuditEventlog.ssIntf.Enabled,
                string.Format("[{0}]|+{1}|{2}|{3}|{4}", AuditEventlog.ssIntf.DisplayName, "CreateEventLogSource", DateTime.Now.ToString("o"), auditSourceName, auditLogName));
            try
            {
                Trace.WriteLineIf(AuditEventlog.ssIntf.Enabled, "SourceExists?");

                // Checking first makes repeated calls harmless: a source that is already
                // registered is left alone, whatever log it belongs to.
                if (!EventLog.SourceExists(auditSourceName))
                {
                    Trace.WriteLineIf(
                        AuditEventlog.ssIntf.Enabled, "Audit source not createted, trying to create");
                    EventLog.CreateEventSource(auditSourceName, auditLogName);
                    Trace.WriteLineIf(AuditEventlog.ssIntf.Enabled, "Audit source CREATED");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(
                    AuditEventlog.ssIntf.Enabled,
                    string.Format("[{0}]|-{1}|{2}|{3}|{4}|{5}",
                        AuditEventlog.ssIntf.DisplayName, "CreateEventLogSource",
                        DateTime.Now.ToString("o"), auditSourceName, auditLogName, ex));

                // Unlike LogJalralixAudit, failures here always reach the caller, for example when
                // the process lacks the rights to create an event source.
                throw;
            }

            Trace.WriteLineIf(AuditEventlog.ssIntf.Enabled,
                string.Format("[{0}]|-{1}|{2}|{3}|{4}", AuditEventlog.ssIntf.DisplayName, "CreateEventLogSource", DateTime.Now.ToString("o"), auditSourceName, auditLogName));
        }
    }
}
