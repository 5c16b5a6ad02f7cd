/*
 * Appends timestamped lines to debug.txt and error.txt in the directory of the executing assembly.
 * Debug writes only when DebugEnabled is set and also echoes to the console, while Error writes
 * only to the file and is enabled by default. Each call opens the file in append mode, writes one
 * line and closes it.
 */
using System;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;

namespace ZalvoLio.Frame.Service.Logging
{
    /// <summary>
    /// 日志
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Both paths are fixed once, when the class is first used, and can be reassigned; setting
        /// one to null disables that log.
        /// </summary>
        public static string DebugPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + @"\debug.txt";
        public static string ErrorPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + @"\error.txt";

        public static bool DebugEnabled = false;
        public static bool ErrorEnabled = true;

        //调试信息
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Debug(object obj)
        {
            if (obj == null) return;
            string txt = obj.ToString();
            if (DebugPath == null) return;
            if (!DebugEnabled) return;
            Console.WriteLine(DateTime.Now + " " + txt);
            using (StreamWriter sw = new StreamWriter(DebugPath, true))
            {
                sw.WriteLine(DateTime.Now + " " + txt);
            }
        }

        //错误信息
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Error(object obj)
        {
            if (obj == null) return;
            string txt = obj.ToString();
            if (ErrorPath == null) return;
            if (!ErrorEnabled) return;
            using (StreamWriter sw = new StreamWriter(ErrorPath, true))
            {
                sw.WriteLine(DateTime.Now + " " + txt);
            }
        }
    }
}
