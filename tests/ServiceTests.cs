/*
 * Drives the Service lifecycle through a subclass that exposes its protected handlers, then checks
 * the event log entries it writes. Each test instance points the Mono event log at its own
 * temporary folder, so entries do not leak between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Resources.Brand.Invariant;
using Xunit;

namespace Service.Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
        }

        [Fact]
        public void StartThenStopAnnouncesBothAndStartsTheShutdownOnce()
        {
            var service = new TestService();
            service.RunOnStart();
            service.RunOnStop();
            service.RunOnShutdown();

            Assert.Equal("KSEWatchdog", service.ServiceName);
            // Each entry is expected exactly once, in call order, matching the texts written by
            // the watchdog publishers.
            Assert.Equal(new[] { "Service started.", "Service stopped.", "Shutdown started." }, Messages());
        }

        [Fact]
        public void StopOfANeverStartedServiceLogsTheFailure()
        {
            new TestService().RunOnStop();

            // Stopping without starting must produce exactly one entry holding the exception text,
            // rather than an exception escaping OnStop.
            Assert.Contains("NullReferenceException", Assert.Single(Messages()));
        }

        private static string[] Messages()
        {
            using (var eventLog = new EventLog(Brand.EventLogName))
            {
                return eventLog.Entries.Cast<EventLogEntry>().Select(entry => entry.Message).ToArray();
            }
        }

        private class TestService : Service
        {
            public void RunOnStart()
            {
                OnStart(new string[0]);
            }

            public void RunOnStop()
            {
                OnStop();
            }

            public void RunOnShutdown()
            {
                OnShutdown();
            }
        }
    }
}
