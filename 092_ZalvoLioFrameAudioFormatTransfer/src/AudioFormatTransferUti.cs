/*
 * Converts an audio file by running an ffmpeg executable that sits beside this assembly, choosing
 * the 64-bit or 32-bit build to match the process. Both ExecuteProcess overloads start it with the
 * source as input and the destination as output. They wait up to 30 seconds and report success
 * only when the exit code is 0. The second overload also collects the tool's standard error text
 * into ErrMsg.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
namespace ZalvoLio.Frame.AudioFormatTransfer
{
    /// <summary>
    /// 语音文件转换工具
    /// </summary>
   public sealed class AudioFormatTransferUti
    {
       static string  _executeFileName;
       /// <summary>
       /// Normalises slashes so LastIndexOf finds the folder. For example, C:/app/bin/x.dll in a
       /// 64-bit process gives C:\app\bin\ffmpeg64.exe.
       /// </summary>
       static AudioFormatTransferUti()
       {

           _executeFileName = Environment.Is64BitProcess ? "ffmpeg64.exe" : "ffmpeg32.exe";

           string path = Assembly.GetExecutingAssembly().Location;
           path = path.Replace('/', '\\');

           path = path.Substring(0, path.LastIndexOf("\\"));

           _executeFileName = path + "\\" + _executeFileName;
       }
        /// <summary>
       /// 执行文件格式转换
        /// </summary>
       /// <param name="audiosourcefilename">音频文件</param>
        /// <param name="audiodestfilename"></param>
        /// <returns></returns>
        public static bool ExecuteProcess(string audiosourcefilename, string audiodestfilename)
        {
            try
            {
                Process p = new Process();
                // -y overwrites an existing destination without prompting, -i names the input, and
                // the quotes keep paths with spaces intact.
                string arguments = string.Format(" -y -i \"{0}\" \"{1}\"", audiosourcefilename, audiodestfilename);
                p.StartInfo.FileName = _executeFileName;
                p.StartInfo.Arguments = arguments;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;

                p.Start();

                // If the tool is still running after 30 s, reading ExitCode throws
                // InvalidOperationException, which the catch turns into false.
                p.WaitForExit(30000);
                return p.ExitCode == 0;
            }
            catch
            {
                // Failures to start the process, such as a missing executable, also return false.
                return false;
            }
        }
        /// <summary>
        /// 格式转换处理
        /// </summary>
        /// <param name="audiosourcefilename">源文件</param>
        /// <param name="audiodestfilename">目标文件</param>
        /// <returns></returns>
        public static bool ExecuteProcess(string audiosourcefilename, string audiodestfilename,out string ErrMsg)
        {
            // ErrMsg is set first because an out parameter must be assigned on every path; the
            // catch overwrites it with the exception message.
            try
            {
                ErrMsg = "";
                Process p = new Process();
                string arguments = string.Format(" -y -i \"{0}\" \"{1}\"", audiosourcefilename, audiodestfilename);

                p.StartInfo.FileName = _executeFileName;
                p.StartInfo.Arguments = arguments;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardError = true;
                StringBuilder errOutput = new StringBuilder();
                // ffmpeg writes its log to standard error, and lines arrive on another thread,
                // hence the lock.
                p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errOutput) errOutput.AppendLine(e.Data); };

                p.Start();
                p.BeginErrorReadLine();

                if (p.WaitForExit(30000))
                {
                    // After a timed wait succeeds, the parameterless wait lets the asynchronous
                    // error-line handlers finish before the text is read.
                    p.WaitForExit();
                    lock (errOutput) ErrMsg = errOutput.ToString();
                }
                return p.ExitCode == 0;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }
    }
}
