/*
 * Installs a process-wide unhandled-exception hook. Start stores the mail settings and callback;
 * each unhandled exception then opens the error dialog modally, invokes the callback, logs the
 * exception as fatal and exits with code 1.
 */
using System;
using QuataTix.ExceptionHandler.Controllers;
using NLog;

namespace QuataTix.ExceptionHandler
{
    public static class UIException
    {
        private static readonly Logger Logger = LogManager.GetLogger("QuataTix");
        private static Action _callback;

        public static void Start(string serverSmtp, int portSmtp, string passwordSmtp, string userSmtp,
            string programmerEmail, string fromEmail, string exceptionSubject, Action callback)
        {
            Settings.ServerSMTP = serverSmtp;
            Settings.PortSMTP = portSmtp;
            Settings.PasswordSMTP = passwordSmtp;
            Settings.UserSMTP = userSmtp;
            Settings.ProgrammerEmail = programmerEmail;
            Settings.FromEmail = fromEmail;
            Settings.ExceptionSubject = exceptionSubject;

            // Start must run before any crash the hook should catch; calling it twice subscribes
            // HandleError twice.
            AppDomain.CurrentDomain.UnhandledException += HandleError;
            _callback = callback;
        }

        public static void Stop()
        {
            AppDomain.CurrentDomain.UnhandledException -= HandleError;
        }

        private static void HandleError(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = (Exception) e.ExceptionObject;
            try
            {
                new ErrorHandlerController(exception, new ErrorHandlerForm()).Run();
                _callback.Invoke();
            }
            finally
            {
                Logger.Fatal(exception);
                Environment.Exit(1);
            }
        }
    }
}
