/*
 * Walks and controls Windows processes through the process API and native calls.
 * GetParentProcessId reads the parent id from the basic information that NtQueryInformationProcess
 * returns. GetChildProcessIds inverts that by scanning every running process, and KillTree uses
 * the result to kill a whole tree. Parse and ParseProcessStartInfo turn command-line text,
 * optionally with a working directory and environment variables, into ProcessStartInfo objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Linq;

namespace Commons.Foundation
{
    public class ProcessUtil
    {
        /// <summary>
        /// Six ints make Size 24 bytes, the length passed to NtQueryInformationProcess. Only the
        /// parent id is read back.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_BASIC_INFORMATION
        {
            int ExitStatus;
            int PebBaseAddress;
            int AffinityMask;
            int BasePriority;
            int UniqueProcessId;
            public int InheritedFromUniqueProcessId;
            public int Size { get { return sizeof(int) * 6; } }
        }
        const int PROCESS_QUERY_INFORMATION = 1024;

        [DllImport("KERNEL32.DLL", EntryPoint = "OpenProcess")]
        private static extern Int32 OpenProcess(Int32 dwDesiredAccess, Boolean bInheritHandle, Int32 dwProcessId);

        [DllImport("KERNEL32.DLL", EntryPoint = "CloseHandle")]
        private static extern Int32 CloseHandle(Int32 hObject);

        [DllImport("NTDLL.DLL", EntryPoint = "NtQueryInformationProcess")]
        private static extern Int32 NtQueryInformationProcess(Int32 hProcess, Int32 pic, ref PROCESS_BASIC_INFORMATION pbi, Int32 cb, ref Int32 pSize);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// All descendant ids are collected before any kill, so the tree is still intact while it
        /// is walked. Children are killed first, then the root. GetProcessById throws
        /// ArgumentException if a listed process has already exited.
        /// </summary>
        public static void KillTree(int processToKillId)
        {
            foreach (int childId in ProcessUtil.GetChildProcessIds(processToKillId))
            {
                using (Process childProcess = Process.GetProcessById(childId))
                {
                    childProcess.Kill();
                }
            }
            using (Process processToKill = Process.GetProcessById(processToKillId))
            {
                processToKill.Kill();
            }
        }
        /// <summary>
        /// Returns 0 when the process cannot be opened or the query reports -1, and the handle is
        /// closed in finally either way. Information class 0 asks for the basic information record.
        /// </summary>
        public static int GetParentProcessId(int processId)
        {
            int parentPid = 0;

            int processHandle = OpenProcess(PROCESS_QUERY_INFORMATION, false, processId);
            if (processHandle != 0)
            {
                try
                {
                    var basicProcessInformation = new PROCESS_BASIC_INFORMATION();
                    int returnLength = 0;
                    if (-1 != NtQueryInformationProcess(processHandle, 0,ref basicProcessInformation, basicProcessInformation.Size, ref returnLength))
                        parentPid = basicProcessInformation.InheritedFromUniqueProcessId;
                    
                }
                finally
                {
                    ProcessUtil.CloseHandle(processHandle);
                }
            }
            return parentPid;
        }
        /// <summary>
        /// Uses the current process when none is given. Returns null when GetProcessById finds no
        /// process with the parent id.
        /// </summary>
        public static Process GetParentProcess(Process process=null)
        {

            if (process == null)
                process = Process.GetCurrentProcess();
            int currentPid = process.Id;
            int parentPid = GetParentProcessId(currentPid);
            try
            {
                return Process.GetProcessById(parentPid);
            }
            catch (ArgumentException ae)
            {
                return null;
            }
        }
        public static string GetParentProcessName(Process process = null)
        {
            Process parentProcess = GetParentProcess(process);
            if (parentProcess == null)
                return null;
            else
                return parentProcess.ProcessName;
        }
        public static string GetProcessName(Process process)
        {
            Process parentProcess = Process.GetProcessById(process.Id);
            return parentProcess.ProcessName;
        }
        /// <summary>
        /// Works depth-first: each child is followed by its own descendants, and every level
        /// enumerates all running processes again. Each Process is disposed right after its id is
        /// read, since only the id is needed.
        /// </summary>
        public static int[] GetChildProcessIds(int parentProcessId)
        {
            List<int> childIds = new List<int>();
            foreach (Process process in Process.GetProcesses())
            {
                int pid = process.Id;
                process.Dispose();
                if (parentProcessId == GetParentProcessId(pid))
                {
                    childIds.Add(pid);
                    childIds.AddRange(GetChildProcessIds(pid));
                }
            }
            return childIds.ToArray();
        }
        public static void BringToFront(Process process)
        {
            SetForegroundWindow(process.MainWindowHandle);
        }

        
        /// <summary>
        /// Splits off the executable: outside quotes it stops at the first space, and inside quotes
        /// it keeps spaces until the closing quote. For "C:\My App\a.exe" -x y, the kept text is 17
        /// characters. Arguments begin after the single separator, at index 18, as "-x y", and
        /// trimming the quotes leaves C:\My App\a.exe. A command without a space gets no Arguments.
        /// </summary>
        public static ProcessStartInfo Parse(string command, string executableWithoutExe="")
        {
            ProcessStartInfo info = new ProcessStartInfo();
            bool quoteStarted = false;
            bool quoteClosed = false;
            info.FileName = command.TakeWhile(c =>
            {
                if (quoteClosed)
                    return false;
                else if (quoteStarted)
                {
                    if (c=='"')
                        quoteClosed = true;
                    return true;
                }
                else
                {
                    if (c == '"')
                        quoteStarted = true;
                    return c != ' ';
                }
            }).ToStringValue();
            if (info.FileName.Length < command.Length)
                info.Arguments = command.Substring(info.FileName.Length + 1);
            info.FileName = info.FileName.Trim(new char[] { '"' });
            return info;
        }

        /// <summary>
        /// Skips lines that begin with '#' and blank lines. The query is lazy, so lines are parsed
        /// again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<ProcessStartInfo> ParseProcessStartInfoLines(IEnumerable<string> lines, string fileName=null)
        {
            return lines.Where(line => !line.StartsWith("#") && line.Trim() !="").Select(s => ParseProcessStartInfo(s, fileName));
        }

        /// <summary>
        /// The line is read as directory&gt;command|NAME=value,NAME=value. The '&gt;' part is split
        /// off first, then the '|' part, and what remains is the command. When fileName is given,
        /// that remainder becomes Arguments only.
        /// </summary>
        public static ProcessStartInfo ParseProcessStartInfo(string line, string fileName = null)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            if (fileName != null)
                info.FileName = fileName;
            if (line.Contains(">"))
            {
                info.WorkingDirectory = line.Before(">");
                line = line.After(">");
            }
            if (line.Contains("|"))
            {
                string environmentVariableString = line.After("|");
                foreach (string kvstr in environmentVariableString.Split(new char[] { ',' }))
                {
                    string key = kvstr.Before("=");
                    string value = kvstr.After("=");
                    // EnvironmentVariables starts out holding the current process's variables. Add
                    // throws on a name already present, including one inherited from there.
                    info.EnvironmentVariables.Add(key, value);
                }
                line = line.Before("|");
            }
            if (fileName == null)
            {
                ProcessStartInfo parsedInfo = Parse(line);
                info.FileName = parsedInfo.FileName;
                info.Arguments = parsedInfo.Arguments;
            }
            else
                info.Arguments = line;
            return info;
        }
    }
}
