using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Writes a description of the machine, the operating system and the process into SystemInfo.txt.
    /// </summary>
    public sealed class SystemInfoCollector : CrashDataCollector
    {
        /// <inheritdoc />
        public override void CollectData(string targetDirectory, CancellationToken cancellationToken)
        {
            StringBuilder sb = new StringBuilder();
            Process process = Process.GetCurrentProcess();
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            sb.AppendLine("Time (UTC): " + DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
            sb.AppendLine("Machine: " + Environment.MachineName);
            sb.AppendLine("User: " + Environment.UserDomainName + "\\" + Environment.UserName);
            sb.AppendLine("Operating system: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " (64-bit)" : " (32-bit)"));
            sb.AppendLine("Runtime: " + (Type.GetType("Mono.Runtime") != null ? "Mono " : "CLR ") + Environment.Version + (Environment.Is64BitProcess ? " (64-bit process)" : " (32-bit process)"));
            sb.AppendLine("Processors: " + Environment.ProcessorCount);
            sb.AppendLine("Culture: " + CultureInfo.CurrentCulture.Name + ", UI culture: " + CultureInfo.CurrentUICulture.Name);
            sb.AppendLine("Process: " + process.ProcessName + " (" + process.Id + "), started " + process.StartTime.ToString("o", CultureInfo.InvariantCulture));
            sb.AppendLine("Working set: " + process.WorkingSet64 + " bytes, threads: " + process.Threads.Count);
            sb.AppendLine("Entry assembly: " + (entryAssembly != null ? entryAssembly.FullName : null));
            sb.AppendLine("Command line: " + Environment.CommandLine);
            sb.AppendLine("Current directory: " + Environment.CurrentDirectory);
            sb.AppendLine();
            sb.AppendLine("Loaded assemblies:");
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                sb.AppendLine("  " + assembly.FullName);
            }

            File.WriteAllText(System.IO.Path.Combine(targetDirectory, "SystemInfo.txt"), sb.ToString(), Encoding.UTF8);
        }
    }
}
