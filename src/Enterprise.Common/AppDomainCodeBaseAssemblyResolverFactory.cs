/*
 * Installs an AppDomain.AssemblyResolve handler that looks for assemblies the runtime could not
 * find in the x64 subfolder of the application base directory. The handler stays subscribed from
 * construction of the returned object until it is disposed, so callers keep it alive while those
 * assemblies may still be loaded.
 */
using System;
using System.IO;
using System.Reflection;
using Enterprise.Common.Logging;

namespace Enterprise.Common
{
    public static class AppDomainCodeBaseAssemblyResolverFactory
    {
        public static IDisposable CreateX64AssemblyResolver(IComponentLogger logger)
        {
            return new Resolver(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64"), logger);
        }

        private sealed class Resolver : IDisposable
        {
            private readonly string _directory;
            private readonly IComponentLogger _logger;

            public Resolver(string directory, IComponentLogger logger)
            {
                _directory = directory;
                _logger = logger;
                AppDomain.CurrentDomain.AssemblyResolve += Resolve;
            }

            public void Dispose()
            {
                AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
            }

            private Assembly Resolve(object sender, ResolveEventArgs args)
            {
                var path = Path.Combine(_directory, new AssemblyName(args.Name).Name + ".dll");
                if (!File.Exists(path))
                {
                    return null;
                }

                try
                {
                    return Assembly.LoadFrom(path);
                }
                catch (Exception exception)
                {
                    // Load failures are logged and reported as unresolved (null) instead of
                    // escaping from the resolve event.
                    _logger.Write(exception);
                    return null;
                }
            }
        }
    }
}
