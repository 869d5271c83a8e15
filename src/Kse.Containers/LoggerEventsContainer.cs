/*
 * Registers the product event log, with its fixed log name and source, as a lazily created
 * singleton that the given container owns and disposes.
 */
using System;
using System.Diagnostics;
using Enterprise.Common.LiteContainer;
using Resources.Brand.Invariant;

namespace Kse.Containers.Events
{
    public class LoggerEventsContainer
    {
        public LoggerEventsContainer(ILiteContainer container)
        {
            EventLog = container.RegisterSingleton(
                () => new EventLog(Brand.EventLogName) { Source = Brand.EventSource });
        }

        public Func<EventLog> EventLog { get; }
    }
}
