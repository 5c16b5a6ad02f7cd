/*
 * Appends timestamped lines to debug.txt and error.txt beside the executing assembly. Debug also
 * echoes each line to the console and stays off until DebugEnabled is set, while Error is on by
 * default. Both methods are synchronized on the type, so concurrent callers write one at a time.
 * Each call opens the file in append mode and closes it again.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ZalvoLio.IMServer.Logging
{
    /// <summary>
    /// 日志记录类
    /// </summary>
    public class Log
    {
        /// <summary>
        /// GetParent returns a DirectoryInfo whose string form is the directory path, so the file
        /// sits next to the assembly.
        /// </summary>
        public static string DebugPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "/debug.txt";
        public static string ErrorPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "/error.txt";
        public static bool DebugEnabled = false;
        public static bool ErrorEnabled = true;
        /// <summary>
        /// 将对象以调试形式写文件
        /// </summary>
        /// <param name="obj"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Debug(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            string content = obj.ToString();
            if (DebugPath == null)
            {
                return;
            }
            if (!DebugEnabled)
            {
                return;
            }
            Console.WriteLine(DateTime.Now + " " + content);
            // Append mode creates the file when it is missing. A null object, a null path or a
            // disabled flag has already returned before any output.
            using (StreamWriter sw = new StreamWriter(DebugPath, true))
            {
                sw.WriteLine(DateTime.Now + " " + content);
            }
        }
        /// <summary>
        /// 将对象以错误形式写文件
        /// </summary>
        /// <param name="obj"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Error(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            string content = obj.ToString();
            if (ErrorPath == null)
            {
                return;
            }

            if (!ErrorEnabled)
            {
                return;
            }
            using (StreamWriter sw = new StreamWriter(ErrorPath, true))
            {
                sw.WriteLine(DateTime.Now + " " + content);
            }
        }
    }
}
