using System;
using System.Windows;
using System.IO;
using System.Diagnostics;
using EDLClassLib;

namespace NorraNix
{
    public class Target_PC
    {
        /// <summary>
        /// Credentials passed to PsKill and PsExec on the command line for every remote call.
        /// </summary>
        private const string userName = @"exampledomain\remoteuser";
        private const string userPass = "<REMOTE_PASSWORD>";

        private string psKillPath;
        private string psExecPath;

        // PC constructor
        public Target_PC()
        {
            // try to find PsKill.exe & PsExec.exe
            psKillPath = GetFilePath("pskill.exe");
            psExecPath = GetFilePath("psexec.exe");
        }

        // terminate & restart program on PC
        public bool Reboot(string consoleName, string exePath, string exeParams, out string errMsg)
        {
            bool ok = true;
            errMsg = string.Empty;

            try
            {
                // kill program
                RemoteKill(consoleName, Path.GetFileName(exePath));

                // execute program
                bool r = RemoteExec(consoleName, exePath, exeParams);
                if (r == false)
                {
                    throw new MyException("Failed to start remote process");
                }
            }
            catch (Exception e)
            {
                if (e is MyException)
                {
                    errMsg = "Target_PC: " + ((MyException)e).Text;
                }
                else
                {
                    errMsg = "Target_PC: exception occurred";
                }
                ok = false;
            }
            return ok;
        }

        // Kill the specified process on a specified remote client machine  
        private bool RemoteKill(string remoteMachineName, string remoteProcessName)
        {
            if (psKillPath == null)
            {
                throw new MyException(@"Unable to run pskill.exe");
            }

            // -t ends the whole process tree of the named process.
            string args = string.Format(@"\\{0} -t -u {1} -p {2} {3}", remoteMachineName, userName, userPass, remoteProcessName);
            int result = RunLocalExe(psKillPath, args, false);
            return result == 0;
        }

        // Start the specified executable process on a specified remote client machine  
        private bool RemoteExec(string remoteMachineName, string exePath, string exeParams)
        {
            if (psExecPath == null)
            {
                throw new MyException(@"Unable to run psexec.exe");
            }

            // -d returns without waiting for the program, and -i shows it on the remote desktop.
            // exePath is quoted, so a path with spaces stays one argument; exeParams are appended
            // unquoted.
            string args = string.Format(@"\\{0} -d -i -u {1} -p {2} ""{3}"" {4}", remoteMachineName, userName, userPass, exePath, exeParams);
            int result = RunLocalExe(psExecPath, args, false);
            // With -d, PsExec returns the started process id as its exit code, so values of 256
            // and above are read as a successful start.
            return result >= 256;
        }

        // run a program and return exit code
        private int RunLocalExe(string localExePath, string localExeArgs, bool visible)
        {
            using(Process exe = new Process())
            {
                int exitCode = -1;
                try
                {
                    exe.StartInfo.FileName = localExePath;
                    exe.StartInfo.Arguments = localExeArgs;
                    exe.StartInfo.UseShellExecute = false;
                    exe.StartInfo.CreateNoWindow = true;
                    // This flag has no effect, because CreateNoWindow already hides the window.
                    if (visible)
                        exe.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // Standard output is redirected but never read, so a tool that writes a lot of
                    // output could block on a full pipe.
                    exe.StartInfo.RedirectStandardOutput = true;
                    exe.Start();
                    exe.WaitForExit();
                    exitCode = exe.ExitCode;
                }
                finally
                {
                    if (exe != null)
                    {
                        exe.Dispose();
                    }
                }
                return exitCode;
            }
        }

        // find the file path in the current working directory
        private string GetFilePath(string filename)
        {
            // look in current working directory
            string exeDir = Directory.GetCurrentDirectory();
            string path = exeDir + @"\" + filename;
            if (File.Exists(path))
                return path;

            return null;
        }
    }
}
