/*
 * Appends timestamped debug and error messages to text files in the executing assembly's folder.
 * Both methods are synchronized on the type, so concurrent calls write one at a time. Debug output
 * starts disabled and is also echoed to the console, while error output starts enabled.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ZalvoLio.Frame.Service.Logging
{
    /// <summary>
    /// 日志记录类
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 调试信息保存文件名
        /// </summary>
        public static String DebugPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\debug.txt";

        /// <summary>
        /// 错误信息保存文件名
        /// </summary>
        public static String ErrorPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\error.txt";

        public static bool DebugEnabled = false;

        public static bool ErrorEnabled = true;

        /// <summary>
        /// 写入调试信息
        /// </summary>
        /// <param name="obj">调试对象</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Debug(object obj)
        {
            // Null objects are ignored before ToString runs.
            if (obj == null)
            {
                return;
            }
            String o = obj.ToString();

            // A null DebugPath silences debug output entirely, the console line included.
            if (DebugPath == null)
            {
                return;
            }
            if (DebugEnabled == false)
            {
                return;
            }
            Console.WriteLine(DateTime.Now + " " + o);
            // Appending opens the file afresh on each call, creates it if absent, and closes it
            // after the single line.
            using (StreamWriter file = new StreamWriter(DebugPath, true))
            {
                file.WriteLine(DateTime.Now + " " + o);
            }
        }
        /// <summary>
        /// 写入错误信息
        /// </summary>
        /// <param name="obj">错误对象</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Error(object obj)
        {
            if (obj == null)
            {
                return;
            }
            String o = obj.ToString();
            if (ErrorPath == null)
            {
                return;
            }
            // ErrorEnabled starts true, so errors are written unless a caller turns it off.
            if (ErrorEnabled == false)
            {
                return;
            }
            using (StreamWriter file = new StreamWriter(ErrorPath, true))
            {
                file.WriteLine(DateTime.Now + " " + o);
            }
        }
    }
}
