/*
 * Launches external processes in several ways. WaitRun starts a program through the shell and
 * blocks until it exits, while Run starts one without waiting. RunCmd feeds a command line to a
 * hidden cmd.exe and returns its console output, and RunNewCmd runs osql.exe with the given
 * arguments, then prints and returns its output. FileInUse probes whether a file can be opened for
 * read and write through kernel32's _lopen.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace AutoUpLogic
{
    public static  class ProcessUtility
    {
        /// <summary>
        /// Returns true only when the program exits with code 0; Close in finally releases the
        /// Process component, not the program.
        /// </summary>
        public static bool WaitRun(string fileName, string arguments)
        {
            Process processEx = new Process();
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
                startInfo.UseShellExecute = true;
                startInfo.RedirectStandardOutput = false;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                processEx.StartInfo = startInfo;
                processEx.Start();
                processEx.WaitForExit();
                return processEx.ExitCode == 0;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                processEx.Close();
            }
        }

        /// <summary>
        /// Close right after Start releases only the handle, so the started program keeps running.
        /// </summary>
        public static void Run(string fileName, string arguments)
        {
            Process processEx = new Process();
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
                startInfo.UseShellExecute = true;
                startInfo.RedirectStandardOutput = false;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                processEx.StartInfo = startInfo;
                processEx.Start();
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                processEx.Close();
            }
        }

        /// <summary>
        /// cmd reads the command and then "exit" from redirected input; the result is everything
        /// cmd writes to standard output, not just the command's own output.
        /// </summary>
        public static string RunCmd(string cmd)
        {
            Process processEx = new Process();
            try
            {
                processEx.StartInfo = new ProcessStartInfo("cmd.exe");
                processEx.StartInfo.UseShellExecute = false;
                processEx.StartInfo.CreateNoWindow = true;
                processEx.StartInfo.RedirectStandardInput = true;
                processEx.StartInfo.RedirectStandardOutput = true;
               
                processEx.Start();
                // AutoFlush makes each written line reach cmd immediately instead of waiting in
                // the buffer.
                processEx.StandardInput.AutoFlush = true;
                processEx.StandardInput.WriteLine(cmd);
                processEx.StandardInput.WriteLine("exit");
                
                // Output is read to the end before WaitForExit so the child cannot block on a full
                // output pipe.
                string output = processEx.StandardOutput.ReadToEnd();
                processEx.WaitForExit();
                return output;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                processEx.Close();
            }
        }

        /// <summary>
        /// The arguments are passed to osql unchanged; only standard output is captured.
        /// </summary>
        public static string RunNewCmd(string cmd) 
        {
            Process objProcess = new Process();
            try
            {
                objProcess.StartInfo.FileName = "osql.exe";				//执行命令

                objProcess.StartInfo.Arguments = cmd;                      //传递命令参数

                objProcess.StartInfo.UseShellExecute = false;                 //不开启操作系统的外壳程序,直接启动

                objProcess.StartInfo.RedirectStandardOutput = true;         //把命令行的输出重定向

                objProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;			//设置命令窗口样式

                objProcess.Start();										//启动进程

                StreamReader objStreamReader = objProcess.StandardOutput;	//把返回值 给字符串objStreamReader

                string strResult = objStreamReader.ReadToEnd();				//执行结果

                Console.WriteLine(strResult);

                objProcess.WaitForExit();

                return strResult;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                objProcess.Close();
            }
        }

        /// <summary>
        /// Flags for _lopen requesting read and write access with no sharing restriction.
        /// </summary>
        const int OF_READWRITE = 2;
        const int OF_SHARE_DENY_NONE = 0x40;
        static readonly IntPtr HFILE_ERROR = new System.IntPtr(-1);

        [DllImport("kernel32.dll")]
        static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns false for a missing file, true when _lopen fails for any reason (such as a lock
        /// held by another process), and otherwise closes the handle and returns false.
        /// </summary>
        public static bool FileInUse(string FileName)
        {
            if (!File.Exists(FileName)) return false;
            IntPtr vHandle = _lopen(FileName, OF_READWRITE | OF_SHARE_DENY_NONE);
            // The handle is truncated to int so that the comparison with -1 works for both 32-bit
            // and 64-bit pointer sizes.
            if (unchecked((int)vHandle.ToInt64()) == HFILE_ERROR.ToInt32())
            {
                return true;
            }
            CloseHandle(vHandle);
            return false;
        }
    }
}
