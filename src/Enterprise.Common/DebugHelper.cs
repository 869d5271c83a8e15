/*
 * Launches a debugger when KSE_ATTACH_DEBUGGER is exactly "1" and no debugger is already attached.
 */
using System;
using System.Diagnostics;

namespace Enterprise.Common
{
    public static class DebugHelper
    {
        public static void AttachDebuggerIfEnabled()
        {
            if (Environment.GetEnvironmentVariable("KSE_ATTACH_DEBUGGER") == "1" && !Debugger.IsAttached)
            {
                Debugger.Launch();
            }
        }
    }
}
