/*
 * Reports an exception by running an external program, passing it the path stored under
 * "ExceptionFilePath" in the properties dictionary, so that key must be set before Report runs.
 * Any failure, including a non-zero exit code, is written to debug output and does not reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Commons.Foundation
{
    public class CommandLineExceptionReporter : IExceptionReporter
    {
        public String Executable;
        public bool UseBackgroundRunner;
        public CommandLineExceptionReporter(String executable)
        {
            Executable = executable;
        }

        public void Report(ExceptionInfo exception, IDictionary properties, Exception ex)
        {
            CallExecutable(properties);
        }

        void CallExecutable(IDictionary properties)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(Executable, (string)properties["ExceptionFilePath"]);
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                // Runs the program from the entry assembly's folder, so relative paths it uses
                // resolve there.
                psi.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                Process process = Process.Start(psi);
                process.BeginErrorReadLine();
                // Reads all standard output before waiting for exit; that text becomes the message
                // when the exit code is non-zero.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    // Thrown only to reach the catch below, which logs it together with the
                    // executable name.
                    throw new ApplicationException(output);
                }
            }
            catch (Exception aex)
            {
                Debug.WriteLine(string.Format("Exception ocurred while reporting exception by {0}:", Executable) + aex);
            }
        }
    }
}
