/*
 * Starts an external program, blocks until it exits, and maps exit code 0 to Success and any other
 * code to Failed.
 */
using Altevex.AltevexApplication.ExecuteProcess.Models;
using System;
using System.Diagnostics;
using System.IO;

namespace Altevex.AltevexApplication.ExecuteProcess.Services
{
    public class ProcessExecuter
    {
        /// <summary>
        /// Runs the path through cmd.exe /c; the path is wrapped in two pairs of quotes because cmd
        /// strips the outer pair, which leaves one quoted path so that spaces in it survive.
        /// </summary>
        public ProcessExecuterStatus Execute(string processPath) {

            using (Process process = Process.Start("cmd.exe", $"/c \"\"{processPath}\"\""))
            {
                process.WaitForExit();
                return process.ExitCode == 0 ? ProcessExecuterStatus.Success : ProcessExecuterStatus.Failed;
            }
        }

        public ProcessExecuterStatus RunExecutable(string processPath)
        {
            FileInfo fileInfo = new FileInfo(processPath);
            ProcessStartInfo startInfo = null;

            // The comparison is case-insensitive, so a file ending in ".MSI" also goes through
            // msiexec.
            if (string.Equals(fileInfo.Extension, ".msi", StringComparison.OrdinalIgnoreCase))
            {
                // Installer packages are started through msiexec /i from the package's own folder,
                // so only the file name has to be passed as the argument.
                startInfo = new ProcessStartInfo()
                {
                    FileName = "msiexec",
                    WorkingDirectory = fileInfo.DirectoryName,
                    Arguments = $" /i \"{fileInfo.Name}\""
                };
            }
            else
            {
                // Any other file is started directly as a program without the shell, so file
                // associations play no part in starting it.
                startInfo = new ProcessStartInfo()
                {
                    FileName = processPath ?? string.Empty,
                    UseShellExecute = false
                };
            }

            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode == 0 ? ProcessExecuterStatus.Success : ProcessExecuterStatus.Failed;
            }
        }
    }
}
