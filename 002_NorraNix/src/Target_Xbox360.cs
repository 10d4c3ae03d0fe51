using System;
using System.Linq;
using XDevkit;
using System.IO;

namespace NorraNix
{
    /// <summary>
    /// Each call opens its own manager and console, so no connection is held between calls.
    /// </summary>
    public class Target_Xbox360
    {
        /// <summary>Reboot the target system to the specified executable with the specified parameters</summary>
        /// <param name="consoleName">The Xbox console name</param>
        /// <param name="exePath">The executable to reboot to</param>
        /// <param name="exeParams">The parameters for the executable</param>
        /// <param name="errMsg">Contains error message on return</param>
        /// <returns>True if successful; False if unsuccessful</returns>
        public bool Reboot(string consoleName, string exePath, string exeParams, out string errMsg)
        {
            // Assume success
            bool success = true;
            // Open the XDevkit
            IXboxManager xbManager = new XboxManager();
            // The manager is created outside the try so the catch can still use it to turn the COM
            // error code into text.
            try
            {
                // Open the named console
                IXboxConsole xbConsole = xbManager.OpenConsole(consoleName);

                // Fire off the tool
                string xbTool = exePath;
                // You can specify the directory the tool will launch from
                string xbDir = Path.GetDirectoryName(xbTool);
                // Options are passed to the console unchanged.
                string xbOptions = exeParams;
                // you need to specify how you want it restarted, in this case, we want a title to run so specify cold reboot   
                XboxRebootFlags rbf = XboxRebootFlags.Cold;
                // Reboot the console to the desired tool
                xbConsole.Reboot(xbTool, xbDir, xbOptions, rbf);
                // return success
                errMsg = string.Empty;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only COMException is caught here; any other exception escapes to the caller
                // without setting errMsg.
                success = false;
                // Both paths assign errMsg, which an out parameter requires; on success it is the
                // empty string.
                errMsg = xbManager.TranslateError(ex.ErrorCode);
            }
            return success;
        }

        /// <summary>Determines whether the executable specified by <paramref name="exePath" /> is currently running</summary>
        /// <param name="consoleName">The Xbox console name</param>
        /// <param name="exePath">The executable to check if running</param>
        /// <returns>True if the executable is running; False otherwise</returns>
        public bool IsRunning(string consoleName, string exePath)
        {
            // Assume success
            bool success = true;
            // Open the XDevkit
            IXboxManager xbManager = new XboxManager();
            try
            {
                // Open the named console
                IXboxConsole xbConsole = xbManager.OpenConsole(consoleName);
                // Get the running process info
                XBOX_PROCESS_INFO info = xbConsole.RunningProcessInfo;
                // Only file names are compared, ignoring case, so a program with the same name in
                // another directory also counts as running.
                string runningFile = Path.GetFileName(info.ProgramName);
                // Get the name of the file 
                string checkFile = Path.GetFileName(exePath);
                // Check if they are the same
                success = (string.Compare(checkFile, runningFile, true) == 0);
            }
            catch (Exception)
            {
                // Any failure, including a console that cannot be opened, reads the same as "not
                // running"; callers cannot tell the two apart.
                success = false;
            }
            return success;
        }

    }
}
