/*
 * Runs the application as a single instance: it waits on a machine-wide named mutex, parses the
 * command line into shared MyGlobals settings, loads the template files through Window1, then
 * either shows the UI or, with /a, runs unattended. Files are saved only when OkToSave is true
 * once that step ends. Any failure shows a message and exits with code 1.
 */
using System;
using System.Windows;
using System.IO;
using System.Threading;

namespace MkMachine
{
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Records whether WaitOne succeeded, so the finally block releases the mutex only when
            // this thread owns it, because releasing a mutex it does not own throws.
            Boolean mutexAcquired = false;

            // The exit code is set by the Shutdown calls below, not by closing the last window.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            try
            {
                base.OnStartup(e);

                // The Global\ prefix makes the mutex visible across sessions, so instances
                // anywhere on the machine share one mutex named after the product.
                MyGlobals.AppMutex = new Mutex(false, @"Global\" + MyUtils.GetProductName());
                // Waits up to 120000 ms, which is two minutes, for another instance to finish
                // before failing with the already-running error.
                if (MyGlobals.AppMutex.WaitOne(120000))
                {
                    mutexAcquired = true;

                    // Runs before the window is built, because it sets CmdLineAFlag, which picks
                    // the mode below, and throws on bad arguments before any file is loaded.
                    ParseArgs();

                    Window1 applWindow = new Window1();
                    applWindow.LoadFiles();

                    // Without /a the UI runs with OkToSave cleared; in automated mode the window
                    // closes at once and saving is forced.
                    if (!MyGlobals.CmdLineAFlag)
                    {
                        MyGlobals.OkToSave = false;
                        applWindow.InitUI();
                    }
                    else
                    {
                        MyGlobals.OkToSave = true;
                        applWindow.Close();
                    }

                    // Read after InitUI returns, so in interactive mode the files are saved only
                    // if OkToSave has been set true by then.
                    if (MyGlobals.OkToSave)
                    {
                        applWindow.SaveFiles();
                    }
                }
                else
                {
                    throw new MyException("An instance of this application is already running");
                }
                // Reached only on success; both catch blocks show the message and exit with code 1
                // instead.
                App.Current.Shutdown(0);
            }
            catch (MyException ex)
            {
                MyException.ExceptionMsg(ex.Text);
                App.Current.Shutdown(1);
            }
            catch (System.Exception ex)
            {
                MyException.ExceptionMsg(ex.ToString());
                App.Current.Shutdown(1);
            }
            finally
            {
                // General cleanup...
                if (mutexAcquired)
                {
                    MyGlobals.AppMutex.ReleaseMutex();
                }
            }
        }

        private void ParseArgs()
        {
            String[] argArray;
            Int32 argIter;
            Boolean isBadArgs;
            String fileName;

            // Element 0 is the program itself, so real arguments start at index 1, and fewer than
            // two elements means none were given.
            argArray = MyUtils.SplitArgString(Environment.CommandLine, null);
            isBadArgs = false;

            MyGlobals.CmdLineAFlag = false;
            MyGlobals.CmdLineUFlag = false;
            MyGlobals.CmdLineCStr = String.Empty;
            MyGlobals.CmdLineTarget = String.Empty;
            MyGlobals.CmdLineBuild = String.Empty;

            if (argArray.Length < 2)
            {
                isBadArgs = true;
            }

            for (argIter = 1; argIter < argArray.Length; argIter++)
            {
                // Switches match case-insensitively, so /A and /a are the same.
                if (String.Compare(argArray[argIter], "/a", true) == 0)
                {
                    MyGlobals.CmdLineAFlag = true;
                    continue;
                }

                if (String.Compare(argArray[argIter], "/u", true) == 0)
                {
                    MyGlobals.CmdLineUFlag = true;
                    continue;
                }

                if (String.Compare(argArray[argIter], "/c", true) == 0)
                {
                    // /c needs one value after it; with three elements and /c at index 2 there is
                    // none, so the arguments are rejected.
                    if (argIter >= (argArray.Length - 1))
                    {
                        isBadArgs = true;
                        break;
                    }
                    MyGlobals.CmdLineCStr = argArray[++argIter];
                    continue;
                }

                if (String.Compare(argArray[argIter], "/b", true) == 0)
                {
                    // /b needs two values; with four elements and /b at index 1, indices 2 and 3
                    // give target and build, while /b at index 2 fails.
                    if (argIter >= (argArray.Length - 2))
                    {
                        isBadArgs = true;
                        break;
                    }
                    MyGlobals.CmdLineTarget = argArray[++argIter];
                    MyGlobals.CmdLineBuild = argArray[++argIter];
                    continue;
                }
                
                // Any other argument is a template file; taking the full path makes different
                // spellings of one file compare equal for the duplicate check.
                fileName = Path.GetFullPath(argArray[argIter]);
                if (MyGlobals.TemplateFileNames.Contains(fileName))
                {
                    throw new MyException("Template file " + fileName + " loaded more than once");
                }
                if (!File.Exists(fileName))
                {
                    throw new MyException("Template file " + fileName + " does not exist");
                }
                MyGlobals.TemplateFileNames.Add(fileName);
            }

            // At least one template file is required, even when switches were given.
            if (MyGlobals.TemplateFileNames.Count == 0)
            {
                isBadArgs = true;
            }

            if (isBadArgs)
            {
                String exMsg;

                exMsg = "Invalid command-line arguments" + "\n\nUsage:\n\n";
                exMsg += MyUtils.GetProductName() + " [options] <templatefile> [<templatefile> ...]\n\n";
                exMsg += "Options are:\n\n";
                exMsg += "/a\t\t = run in automated mode\n";
                exMsg += "/u\t\t = set output file times to template file times\n";
                exMsg += "/b target build\t = set target platform and build config\n";
                throw new MyException(exMsg);
            }
        }
    }
}
