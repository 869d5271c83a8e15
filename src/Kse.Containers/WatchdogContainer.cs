/*
 * Wires the watchdog's event publishers into a lite container, and both write through the single
 * EventLog singleton of the startup container. ServiceEventPublisher is queued for eager creation,
 * while ShutdownStatusManager is built on first request.
 */
using System;
using System.Diagnostics;
using Common.Containers;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;

namespace Kse.Containers.Watchdog
{
    public class WatchdogContainer
    {
        public WatchdogContainer(ILiteContainer container, EagerObjectsInitializer eagerObjectsInitializer,
            StartupEnvironmentContainer startupContainer)
        {
            // The accessor is captured rather than the EventLog itself, so the startup container's
            // registration only has to be complete when a publisher is first built.
            var eventLog = startupContainer.LoggerEvents.EventLog;
            ServiceEventPublisher = container.RegisterSingleton(() => new ServiceEventPublisher(eventLog()));
            ShutdownStatusManager = container.RegisterSingleton(() => new ShutdownStatusManager(eventLog()));
            // This publisher is built when the initializer's container completes registration; if
            // the startup container is still incomplete at that point, the build throws.
            eagerObjectsInitializer.Add(ServiceEventPublisher);
        }

        public Func<ServiceEventPublisher> ServiceEventPublisher { get; }

        public Func<ShutdownStatusManager> ShutdownStatusManager { get; }
    }

    public class ServiceEventPublisher
    {
        private readonly EventLog _eventLog;

        public ServiceEventPublisher(EventLog eventLog)
        {
            _eventLog = eventLog;
        }

        public void RaiseServiceStarted()
        {
            _eventLog.WriteEntry("Service started.");
        }

        public void RaiseServiceStopped()
        {
            _eventLog.WriteEntry("Service stopped.");
        }
    }

    public class ShutdownStatusManager
    {
        private readonly EventLog _eventLog;

        public ShutdownStatusManager(EventLog eventLog)
        {
            _eventLog = eventLog;
        }

        public void StartShutdown()
        {
            _eventLog.WriteEntry("Shutdown started.");
        }
    }
}
