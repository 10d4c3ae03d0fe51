/*
 * Starts the WPF application from a hand-written Main, then in OnStartup registers a
 * dispatcher-level exception handler and shows Window1 modally. Errors from startup code or
 * escaping the modal window are caught in OnStartup, and dispatcher exceptions go to
 * AppDispatcherUnhandledException. Both paths report a MyException by its Text and any other
 * exception by ToString, then shut down with exit code 1.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using EDLClassLib;
using System.Diagnostics;

namespace JaltaVo
{
    public class App : Application
    {
        [STAThread, DebuggerNonUserCode]
        public static void Main()
        {
            App app = new App();
            app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Registered before Window1 is built, so exceptions raised from dispatcher work
                // while the dialog runs are reported here.
                Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
                base.OnStartup(e);

                Window1 window = new Window1();
                // ShowDialog blocks until the window closes, so the catch blocks also cover
                // exceptions that escape it.
                window.ShowDialog();
            }

            catch (MyException error)
            {
                MyException.ExceptionMsg(error.Text);
                Application.Current.Shutdown(1);
            }

            catch (Exception ex)
            {
                MyException.ExceptionMsg(ex.ToString());
                Application.Current.Shutdown(1);
            }
        }

        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is MyException)
            {
                MyException.ExceptionMsg(((MyException)e.Exception).Text);
            }
            else
            {
                MyException.ExceptionMsg(e.Exception.ToString());
            }
            // Handled stops WPF from treating the exception as unhandled; shutdown then ends the
            // application.
            e.Handled = true;
            Application.Current.Shutdown(1);
        }
    }
}
