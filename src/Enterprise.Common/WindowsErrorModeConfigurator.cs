/*
 * Turns off Windows system error dialog boxes for the process and does nothing on non-NT
 * platforms.
 */
using System;
using System.Runtime.InteropServices;

namespace Enterprise.Common.Interop
{
    public static class WindowsErrorModeConfigurator
    {
        /// <summary>
        /// True passes 0x0003 and leaves open-file error boxes enabled; false passes 0x8003 and
        /// suppresses them too. The previous mode that SetErrorMode returns is discarded.
        /// </summary>
        public static void DisableErrorDialogBoxes(bool showOpenFileErrors)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            // SEM_FAILCRITICALERRORS | SEM_NOGPFAULTERRORBOX, plus SEM_NOOPENFILEERRORBOX.
            SetErrorMode(showOpenFileErrors ? 0x0003u : 0x8003u);
        }

        [DllImport("kernel32")]
        private static extern uint SetErrorMode(uint mode);
    }
}
