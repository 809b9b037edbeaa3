using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using log4net;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Writes a minidump of the process into Minidump.dmp (dbghelp MiniDumpWriteDump). Windows only:
    /// under Mono nothing is collected.
    /// </summary>
    public sealed class MinidumpCollector : CrashDataCollector
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MinidumpCollector));

        /// <summary>
        /// MiniDumpWithDataSegs | MiniDumpWithHandleData | MiniDumpWithUnloadedModules | MiniDumpWithThreadInfo.
        /// </summary>
        private const int DumpType = 0x0001 | 0x0004 | 0x0020 | 0x1000;

        [DllImport("dbghelp.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, SafeFileHandle hFile, int dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <inheritdoc />
        public override void CollectData(string targetDirectory, CancellationToken cancellationToken)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                _log.Info("Minidump collection is not supported under Mono.");
                return;
            }

            using (Process process = Process.GetCurrentProcess())
            using (FileStream file = new FileStream(System.IO.Path.Combine(targetDirectory, "Minidump.dmp"), FileMode.Create, FileAccess.Write))
            {
                if (!MiniDumpWriteDump(process.Handle, process.Id, file.SafeFileHandle, DumpType, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
                {
                    throw new System.ComponentModel.Win32Exception();
                }
            }
        }
    }
}
