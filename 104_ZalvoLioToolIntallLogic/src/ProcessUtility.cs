/*
 * Wraps process launching, command-shell and osql calls, and a file-lock probe for the installer.
 * WaitRun and Run start a program through the shell, and only WaitRun blocks and reports its exit
 * code. RunCmd and RunNewCmd capture standard output as a string. FileInUse calls the Win32 _lopen
 * and CloseHandle functions declared here.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ZalvoLio.Tool.IntallLogic
{
	public static class ProcessUtility
	{
		/// <summary>
		/// Win32 _lopen opens a file and returns HFILE_ERROR on failure; FileInUse relies on this
		/// to test whether the file can be opened.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "_lopen")]
		private static extern IntPtr _lopen(string lpPathName, int iReadWrite);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
		private static extern bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// Blocks until the started program ends and returns true only for exit code 0, so an
		/// installer that fails with any non-zero code yields false.
		/// </summary>
		public static bool WaitRun(string fileName, string arguments)
		{
			Process process = new Process();
			bool result;
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
				// UseShellExecute is true, so fileName may be a document such as an .msi that the
				// shell opens with its associated program.
				startInfo.UseShellExecute = true;
				startInfo.RedirectStandardOutput = false;
				startInfo.WindowStyle = ProcessWindowStyle.Normal;
				process.StartInfo = startInfo;
				process.Start();
				process.WaitForExit();
				result = (process.ExitCode == 0);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				process.Close();
			}
			return result;
		}

		/// <summary>
		/// Returns right after Start; Close in the finally only frees this Process object's
		/// resources, and the launched program keeps running.
		/// </summary>
		public static void Run(string fileName, string arguments)
		{
			Process process = new Process();
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
				startInfo.UseShellExecute = true;
				startInfo.RedirectStandardOutput = false;
				startInfo.WindowStyle = ProcessWindowStyle.Normal;
				process.StartInfo = startInfo;
				process.Start();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				process.Close();
			}
		}

		/// <summary>
		/// Feeds the command to cmd.exe over standard input and returns everything cmd writes to
		/// standard output; standard error is not redirected.
		/// </summary>
		public static string RunCmd(string cmd)
		{
			Process process = new Process();
			string result;
			try
			{
				process.StartInfo = new ProcessStartInfo("cmd.exe");
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.RedirectStandardInput = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.Start();
				process.StandardInput.AutoFlush = true;
				process.StandardInput.WriteLine(cmd);
				// Without "exit", cmd.exe would keep waiting for input and ReadToEnd would never
				// return.
				process.StandardInput.WriteLine("exit");
				// Output is drained before WaitForExit so a full output pipe cannot stall the
				// child while this thread waits on it.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				result = output;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				process.Close();
			}
			return result;
		}

		/// <summary>
		/// Passes cmd as the argument string to osql.exe, echoes its output to the console and
		/// returns that same text.
		/// </summary>
		public static string RunNewCmd(string cmd)
		{
			Process process = new Process();
			string result;
			try
			{
				process.StartInfo.FileName = "osql.exe";
				process.StartInfo.Arguments = cmd;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.Start();
				string output = process.StandardOutput.ReadToEnd();
				Console.WriteLine(output);
				process.WaitForExit();
				result = output;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				process.Close();
			}
			return result;
		}

		/// <summary>
		/// A missing file returns false. Any failure to open for read/write with share-deny-none
		/// counts as "in use", including causes other than another process holding a lock.
		/// </summary>
		public static bool FileInUse(string FileName)
		{
			if (!File.Exists(FileName))
			{
				return false;
			}
			IntPtr handle = ProcessUtility._lopen(FileName, OF_READWRITE | OF_SHARE_DENY_NONE);
			// The handle is cut to 32 bits before the comparison, so a returned -1 matches
			// HFILE_ERROR on both 32- and 64-bit processes.
			if (unchecked((int)handle.ToInt64()) == ProcessUtility.HFILE_ERROR.ToInt32())
			{
				return true;
			}
			// The probe handle is closed at once so the check itself leaves no lock behind.
			ProcessUtility.CloseHandle(handle);
			return false;
		}

		private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

		private const int OF_READWRITE = 2;

		private const int OF_SHARE_DENY_NONE = 64;
	}
}
