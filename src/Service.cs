/*
 * Runs as a Windows service. On start it creates an event-log logger and a startup environment
 * container, then builds a watchdog container and raises a service-started event. OnStop and
 * OnShutdown both go through StopImplementation. That method raises service-stopped, begins
 * shutdown, and disposes what OnStart created. StopImplementation reads the fields that OnStart
 * sets, so it expects OnStart to have run first.
 */
using System;
using System.Configuration.Install;
using System.Globalization;
using System.ServiceProcess;
using System.Threading;
using Common;
using Common.Containers;
using Enterprise.Common;
using Enterprise.Common.Interop;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Kse.Containers.Watchdog;
using Resources.Brand.Invariant;
using Resources.Strings;

namespace Service
{
#pragma warning disable SA1601
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Service : ServiceBase
#pragma warning restore SA1601
    {
        /// <summary>
        /// Read and set only under _syncRoot. Whichever of OnStop or OnShutdown arrives first does
        /// the teardown, and any later call returns at once.
        /// </summary>
        private bool _wasStopped;
        /// <summary>
        /// Created in OnStart and used by the assembly resolver, the watchdog container factory and
        /// the start error handler. It is disposed in StopImplementation.
        /// </summary>
        private StartupEmergencyLogger _startupLogger;
        private StartupEnvironmentContainer _startupContainer;

        private ILiteContainer _watchdogContainer;
        /// <summary>
        /// Supplies the ServiceEventPublisher and ShutdownStatusManager accessors that are invoked
        /// on start and on stop.
        /// </summary>
        private WatchdogContainer _watchdogContainerDeclaration;
        private readonly object _syncRoot = new object();

        public Service()
        {
            InitializeComponent();

            DebugHelper.AttachDebuggerIfEnabled();

            // The invariant culture keeps the service name the same whatever the machine locale.
            var resAccessor = new StringResourcesProviderFactory().CreateResourceProvider(CultureInfo.InvariantCulture);
            ServiceName = resAccessor.GetString_Installer_ServiceName();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Thread.CurrentThread.SetApartmentState(ApartmentState.MTA);
            }
        }

        protected override void OnStart(string[] args)
        {
            CreateStartupLogger();

            // The resolver is disposed when OnStart returns, so it is only in effect while the
            // containers are built here.
            using (var assemblyResolver =
                   AppDomainCodeBaseAssemblyResolverFactory.CreateX64AssemblyResolver(_startupLogger))
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // Asks the service control manager for 20 minutes (1,200,000 ms) more before
                    // the start counts as stalled.
                    RequestAdditionalTime((int) TimeSpan.FromMinutes(20).TotalMilliseconds);
                }

                // This factory logs through an EmptyComponentLogger, unlike the watchdog factory
                // below, which writes to the startup logger.
                var containerFactory = new StrictXmlOverridableLiteContainerFactory(new EmptyComponentLogger());
                _startupContainer = new StartupEnvironmentContainer(containerFactory,
                    container => new Kse.Containers.Events.LoggerEventsContainer(container), true);

                try
                {
                    _watchdogContainer =
                        new StrictXmlOverridableLiteContainerFactory(_startupLogger).CreateContainer(
                            string.Empty);
                    var eagerObjectsInitializer = new EagerObjectsInitializer(_watchdogContainer);
                    _watchdogContainerDeclaration = new WatchdogContainer(_watchdogContainer,
                        eagerObjectsInitializer, _startupContainer);

                    // Registration is marked complete only after WatchdogContainer has been built
                    // over the container. The started event is raised after that.
                    _watchdogContainer.OnProvidersRegistrationIsComplete();
                    _watchdogContainerDeclaration.ServiceEventPublisher.Invoke().RaiseServiceStarted();
                }
                catch (Exception exception)
                {
                    _startupLogger.Write(exception);
                    // Rethrowing after logging makes the start fail in the service control
                    // manager.
                    throw;
                }
            }
        }

        protected override void OnStop()
        {
            StopImplementation(
                exception =>
                {
                    // A new logger is created for each failure and disposed afterwards.
                    // _startupLogger may already have been disposed during teardown.
                    using (var emergencyLogger = StartupEmergencyLogger
                               .CreateDefault(Brand.EventSource, Brand.EventLogName))
                    {
                        emergencyLogger.WriteException(exception);
                    }
                });
        }

        protected override void OnShutdown()
        {
            // On system shutdown, teardown errors are discarded without logging.
            StopImplementation(Actions.DoNothing);
        }



        private void CreateStartupLogger()
        {
            // Makes sure the event log and its source exist before the logger that writes to them
            // is created.
            EventLogCreator.EnsureEventLogConfigured(Brand.EventLogName,
                Brand.EventSource, "KSCM8");
            _startupLogger =
                StartupEmergencyLogger.CreateDefault(Brand.EventSource,
                    Brand.EventLogName);
        }

        /// <summary>
        /// Tears the service down once. Any exception goes to onException, and anything onException
        /// throws is swallowed, so stopping never propagates an error.
        /// </summary>
        private void StopImplementation(Action<Exception> onException)
        {
            try
            {
                lock (_syncRoot)
                {
                    if (_wasStopped)
                    {
                        return;
                    }
                    // The flag is set before teardown begins, so a failure partway through still
                    // blocks a second attempt.
                    _wasStopped = true;

                    // Both events are raised before the watchdog container is disposed, because
                    // the accessors come from that container.
                    _watchdogContainerDeclaration.ServiceEventPublisher.Invoke().RaiseServiceStopped();
                    _watchdogContainerDeclaration.ShutdownStatusManager.Invoke().StartShutdown();

                    _watchdogContainer?.Dispose();
                    _startupContainer?.Dispose();
                    _startupLogger.Dispose();
                }
            }
            catch (Exception exception)
            {
                try
                {
                    onException(exception);
                }
                catch { }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            //
            // Service
            //
        }

        #endregion
    }
}
