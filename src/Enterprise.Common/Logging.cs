/*
 * Provides an exception-logging abstraction with two implementations: one discards exceptions, and
 * one writes each exception's full text as an Error entry to a Windows event log. EventLogCreator
 * registers event sources ahead of use.
 */
using System;
using System.Diagnostics;

namespace Enterprise.Common.Logging
{
    public interface IComponentLogger
    {
        void Write(Exception exception);
    }

    public class EmptyComponentLogger : IComponentLogger
    {
        public void Write(Exception exception)
        {
        }
    }

    public class StartupEmergencyLogger : IComponentLogger, IDisposable
    {
        private readonly EventLog _eventLog;

        /// <summary>
        /// Private, so instances come only from CreateDefault; the instance owns the EventLog it
        /// builds and releases it in Dispose.
        /// </summary>
        private StartupEmergencyLogger(EventLog eventLog)
        {
            _eventLog = eventLog;
        }

        public static StartupEmergencyLogger CreateDefault(string source, string logName)
        {
            return new StartupEmergencyLogger(new EventLog(logName) { Source = source });
        }

        public void WriteException(Exception exception)
        {
            _eventLog.WriteEntry(exception.ToString(), EventLogEntryType.Error);
        }

        public void Write(Exception exception)
        {
            WriteException(exception);
        }

        public void Dispose()
        {
            _eventLog.Dispose();
        }
    }

    public static class EventLogCreator
    {
        public static void EnsureEventLogConfigured(string logName, params string[] sources)
        {
            foreach (var source in sources)
            {
                // Existing sources are left as they are, so the call can be repeated safely.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, logName);
                }
            }
        }
    }
}
