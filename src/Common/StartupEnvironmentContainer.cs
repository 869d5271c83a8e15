/*
 * Wraps one lite container named "StartupEnvironment" that provides the event log used during
 * startup. Disposing this object disposes that container and, with it, every disposable singleton
 * the container created.
 */
using System;
using Enterprise.Common.LiteContainer;
using Kse.Containers.Events;

namespace Common.Containers
{
    public class StartupEnvironmentContainer : IDisposable
    {
        private readonly ILiteContainer _container;

        public StartupEnvironmentContainer(StrictXmlOverridableLiteContainerFactory containerFactory,
            Func<ILiteContainer, LoggerEventsContainer> createLoggerEvents, bool completeRegistration)
        {
            _container = containerFactory.CreateContainer("StartupEnvironment");
            LoggerEvents = createLoggerEvents(_container);
            // When false, registration stays open, and LoggerEvents.EventLog throws
            // InvalidOperationException until registration is completed.
            if (completeRegistration)
            {
                _container.OnProvidersRegistrationIsComplete();
            }
        }

        public LoggerEventsContainer LoggerEvents { get; }

        public void Dispose()
        {
            _container.Dispose();
        }
    }
}
