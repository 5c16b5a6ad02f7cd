/*
 * Appends timestamped lines to two text files beside the executing assembly, one for debug and one
 * for errors, each gated by a static flag. Both methods are synchronized on the type, so
 * concurrent callers write one at a time.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace ZalvoLio.Frame.Service.Logging
{
	public class Log
	{
		public static string DebugPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + @"\debug.txt";
		public static string ErrorPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + @"\error.txt";

        /// <summary>
        /// Debug output stays off until a caller sets this to true.
        /// </summary>
        public static bool DebugEnabled = false;
        public static bool ErrorEnabled = true;

		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void Debug(object obj)
		{
			// Null messages are dropped before the path or flag is checked.
			if (null == obj)
			{
				return;
			}
			string objMsg = obj.ToString();

			if (null == DebugPath)
			{
				return;
			}
            if (false == DebugEnabled)
                return;
			Console.WriteLine(DateTime.Now + " " + objMsg);
			// Append mode creates the file if absent, and the writer is disposed after every line.
			using (System.IO.StreamWriter writer = new System.IO.StreamWriter(DebugPath, true))
			{
				writer.WriteLine(DateTime.Now + " " + objMsg);
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void Error(object obj)
		{
			if (null == obj)
			{
				return;
			}
            string objMsg = obj.ToString();

			if (null == ErrorPath)
			{
                return;
			}
            if (false == ErrorEnabled)
                return;
			using (System.IO.StreamWriter writer = new System.IO.StreamWriter(ErrorPath, true))
			{
				writer.WriteLine(DateTime.Now + " " + objMsg);
			}
		}
	}
}
