/*
 * Central handling of exceptions. Initialize registers a reporter and subscribes to the
 * AppDomain's UnhandledException event. Handle passes an exception to every configured reporter,
 * then shows it through PresentException or the console. The HandleExceptions helpers wrap an
 * action so its exceptions go through Handle unless a callback asks for a rethrow or suppression.
 * Reporters share one properties dictionary per report, so one can leave values for later ones,
 * and a reporter that throws does not stop the rest.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Threading;
using System.Reflection;
using System.Collections.Generic;

namespace Commons.Foundation
{
    public class ExceptionHandler
    {
        /// <summary>
        /// Gets or sets the current component (application)
        /// </summary>
        /// <value>The current component</value>
        static string currentComponent;

        public static string CurrentComponent
        {
            get { return currentComponent; }
            // The name map path follows the component name, so changing the component changes how
            // later exception text is rewritten.
            set
            {
                currentComponent = value;
                ExceptionDeobfuscator.CurrentMap = PathUtil.GetPathFromBaseDirectory(value + ".xmap");
            }
        }

        /// <summary>
        /// Use this to set Folder of FileSystemExceptionrReporters 
        /// </summary>
        /// <value>The folder.</value>
        public static string Folder
        {
            // Write-only: applies the folder to each FileSystemExceptionReporter already
            // registered; reporters added later keep their own folder.
            set
            {
                foreach (IExceptionReporter reporter in ExceptionReporters)
                    if (reporter is FileSystemExceptionReporter)
                    {
                        FileSystemExceptionReporter fileReporter = (FileSystemExceptionReporter)reporter;
                        fileReporter.Folder = value;
                    }
            }
        }


        public static bool ShowExceptionWindow = true;
        public static List<IExceptionReporter> ExceptionReporters = new List<IExceptionReporter>();

        public static event PresentExceptionHandler PresentException;
        /// <summary>
        /// When set, this replaces the application name recorded by ExceptionInfo, while the
        /// version is still looked up under the component name.
        /// </summary>
        public static string Application;

        /// <summary>
        /// Initialize the class in no-fuss mode by prensenting latest exception and then compressing them in
        /// application directory (like '.\ErrorLogs')
        /// </summary>
        public static void Initialize()
        {
            Initialize(new FileSystemExceptionReporter());
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="logFolder"> Directory to compress old logs in</param>
        public static void Initialize(string logFolder)
        {
            FileSystemExceptionReporter exceptionReporter = new FileSystemExceptionReporter();
            exceptionReporter.Folder = logFolder;
            Initialize(exceptionReporter);
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="exceptionReporter">Reporter to add to the configured reporters</param>
        public static void Initialize(IExceptionReporter exceptionReporter)
        {
            // Sets the component only if none is set yet and an entry assembly exists, which can
            // be null in some hosts.
            if (CurrentComponent == null && Assembly.GetEntryAssembly() != null)
                CurrentComponent = Assembly.GetEntryAssembly().GetName().Name;

            ExceptionReporters.Add(exceptionReporter);
            // Each call adds another subscription, and Handle then runs once per subscription for
            // an unhandled exception.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledExceptionEvent;
        }

        static void OnUnhandledExceptionEvent(object sender, UnhandledExceptionEventArgs e)
        {
            Handle((Exception)e.ExceptionObject);
        }

        static void OnThreadExceptionEvent(object sender, ThreadExceptionEventArgs e)
        {
            Handle(e.Exception);
        }

        /// <summary>
        /// A ReflectionTypeLoadException is replaced by an ApplicationException whose message lists
        /// the loader errors, so reporters and PresentException see only that message, without the
        /// original stack trace.
        /// </summary>
        public static void Handle(Exception exception)
        {
            ExceptionInfo info = new ExceptionInfo(exception);
            if (exception is System.Reflection.ReflectionTypeLoadException)
            {
                System.Reflection.ReflectionTypeLoadException typeLoadException = (System.Reflection.ReflectionTypeLoadException)exception;
                exception = new ApplicationException(ExceptionUtil.GetReflectionTypeLoadExceptionMessage(typeLoadException));
            }

            // Reporters run before presentation; an exception thrown by a PresentException handler
            // is written to console and debug output instead of leaving Handle.
            Report(exception);
            if (PresentException != null)
            {
                try
                {
                    PresentException(exception);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    Debug.WriteLine(ex);
                }
            }
            else
                Console.WriteLine(exception.ToString());
        }
        /// <summary>
        /// Reports the exception using configured methods
        /// </summary>
        public static void Report(Exception exception)
        {
            ExceptionInfo exceptionInfo = new ExceptionInfo(exception);
            Report(exceptionInfo, exception);
        }

        /// <summary>
        /// Creates one properties dictionary shared by every reporter in this call, in registration
        /// order; a reporter that throws is passed over and the loop continues with the next.
        /// </summary>
        static void Report(ExceptionInfo exceptionInfo, Exception exception)
        {
            IDictionary properties = new Dictionary<string, string>();
            foreach (IExceptionReporter reporter in ExceptionReporters)
            {
                try
                {
                    reporter.Report(exceptionInfo, properties, exception);
                }
                catch (Exception ex)
                {

                    try
                    {

                        string reportMessage = string.Format("There was a problem occurred during calling ExceptionReporter '{0}' for Exception with following details (Exception in ExceptionReporter follows):\n\n {1}\n\n{2}", reporter.GetType().Name, exceptionInfo, ex);
                    }
                    catch (Exception newEx)
                    {
                        Console.WriteLine(newEx);
                    }


                }
            }
        }

        public static void HandleExceptions(Action action)
        {
            // The callback returns false for every exception, so each one goes to Handle and none
            // escapes.
            HandleExceptions(action, exception => false);
        }

        /// <summary>
        /// The component name comes from the assembly that declares the type.
        /// </summary>
        public static void HandleExceptions(Action action, Type type)
        {
            HandleExceptions(action, type.Assembly);
        }

        public static void HandleExceptions(Action action, Assembly assembly)
        {
            HandleExceptions(action, assembly.GetName().Name);
        }

        /// <summary>
        /// The assignment lambda binds to the Action&lt;Exception&gt; overload, so on an exception
        /// CurrentComponent becomes the given name before Handle runs and stays that way
        /// afterwards.
        /// </summary>
        public static void HandleExceptions(Action action, string component)
        {
            HandleExceptions(action, exception => CurrentComponent = component);
        }

        public static void HandleExceptions(Action action, Action<Exception> actionIfException)
        {
            HandleExceptions(action, exception =>
            {
                actionIfException(exception);
                return false;
            });
        }

        /// <summary>
        /// When funcIfException returns true the exception is rethrown with its stack intact and
        /// Handle is not called; otherwise it is handled and swallowed.
        /// </summary>
        public static void HandleExceptions(Action action, Func<Exception, bool> funcIfException)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (funcIfException(e))
                    throw;
                Handle(e);
            }
        }

        /// <summary>
        /// The callback has the opposite sense from HandleExceptions: true suppresses the exception
        /// silently, false sends it to Handle; in neither case does it escape.
        /// </summary>
        public static void HandleOrSuppressExceptions(Action action, Func<Exception, bool> funcIfException)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (funcIfException(e))
                    return;
                Handle(e);
            }
        }
    }
}
