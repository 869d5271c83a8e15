/*
 * Process entry point: sets the Windows error mode, then passes one Service instance to
 * ServiceBase.Run, which blocks while the service control manager runs it.
 */
using System.ServiceProcess;
using Enterprise.Common.Interop;

namespace Service
{
    internal static class Program
    {
        internal static void Main()
        {
            WindowsErrorModeConfigurator.DisableErrorDialogBoxes(false);

            ServiceBase[] servicesToRun = new ServiceBase[]
                                              {
                                                  new Service()
                                              };
            ServiceBase.Run(servicesToRun);
        }
    }
}
