/*
 * A minimal dependency container. RegisterSingleton turns a factory into a lazily created, cached
 * accessor, and OnProvidersRegistrationIsComplete unlocks all accessors and raises
 * ProvidersRegistrationCompleted. EagerObjectsInitializer listens for that event to build chosen
 * singletons as soon as registration ends, and Dispose releases created objects in reverse
 * creation order. The required order is register, complete, then resolve, because resolving
 * earlier throws.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common.Logging;

namespace Enterprise.Common.LiteContainer
{
    public interface ILiteContainer : IDisposable
    {
        event Action ProvidersRegistrationCompleted;

        Func<T> RegisterSingleton<T>(Func<T> create);

        void OnProvidersRegistrationIsComplete();
    }

    public class StrictXmlOverridableLiteContainerFactory
    {
        private readonly IComponentLogger _logger;

        public StrictXmlOverridableLiteContainerFactory(IComponentLogger logger)
        {
            _logger = logger;
        }

        public ILiteContainer CreateContainer(string name)
        {
            return new StrictLiteContainer(name, _logger);
        }
    }

    internal class StrictLiteContainer : ILiteContainer
    {
        private readonly string _name;
        private readonly IComponentLogger _logger;
        /// <summary>
        /// Holds instances in creation order, each recorded once when its Lazy first runs; Dispose
        /// walks this list backwards.
        /// </summary>
        private readonly List<object> _created = new List<object>();
        private bool _registrationComplete;

        public StrictLiteContainer(string name, IComponentLogger logger)
        {
            _name = name;
            _logger = logger;
        }

        public event Action ProvidersRegistrationCompleted;

        public Func<T> RegisterSingleton<T>(Func<T> create)
        {
            var instance = new Lazy<T>(() =>
            {
                var value = create();
                _created.Add(value);
                return value;
            });
            // The check runs on every call, so an accessor obtained early still fails until
            // registration completes.
            return () =>
            {
                if (!_registrationComplete)
                {
                    throw new InvalidOperationException(
                        $"{typeof(T)} was requested from container '{_name}' before its registration was complete.");
                }
                return instance.Value;
            };
        }

        public void OnProvidersRegistrationIsComplete()
        {
            // Set before raising the event so handlers, such as eager initialization, can already
            // resolve singletons.
            _registrationComplete = true;
            ProvidersRegistrationCompleted?.Invoke();
        }

        public void Dispose()
        {
            // Later objects may depend on earlier ones, so they are disposed first; a failure is
            // logged and the remaining objects are still disposed.
            for (var i = _created.Count - 1; i >= 0; i--)
            {
                try
                {
                    (_created[i] as IDisposable)?.Dispose();
                }
                catch (Exception exception)
                {
                    _logger.Write(exception);
                }
            }
            _created.Clear();
        }
    }
}

namespace Enterprise.Common.LiteContainer.EagerInitialization
{
    public class EagerObjectsInitializer
    {
        private readonly List<Func<object>> _providers = new List<Func<object>>();

        public EagerObjectsInitializer(ILiteContainer container)
        {
            // Providers run in Add order each time the event fires; providers added after it has
            // fired do not run.
            container.ProvidersRegistrationCompleted += () => _providers.ForEach(provider => provider());
        }

        public void Add(Func<object> provider)
        {
            _providers.Add(provider);
        }
    }
}
