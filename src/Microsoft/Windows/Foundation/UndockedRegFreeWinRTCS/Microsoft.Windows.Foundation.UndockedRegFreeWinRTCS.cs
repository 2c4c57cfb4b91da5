using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    /// <summary>
    /// P/Invoke into the Windows App Runtime; the int result is returned to the caller unchecked.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Ensures that the Microsoft.WindowsAppRuntime package has been initialized
        /// within the calling process.
        /// </summary>
        [DllImport("Microsoft.WindowsAppRuntime.dll", ExactSpelling=true, CharSet=CharSet.Unicode)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();

    }
}
