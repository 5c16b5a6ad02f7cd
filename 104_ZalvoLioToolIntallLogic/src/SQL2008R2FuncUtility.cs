/*
 * Checks the registry for the components that SQL Server Shared Management Objects depend on and
 * installs any that are missing from downloaded .msi packages. Each *Installed method opens a
 * CurrentVersion key under HKLM, reads a dotted version string and compares its first part to a
 * minimum. InstallFuncPack chains these checks in dependency order and runs each missing package
 * through ProcessUtility.WaitRun. It stops at the first install that fails.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace ZalvoLio.Tool.IntallLogic
{
	public static class SQL2008R2FuncUtility
	{
		/// <summary>
		/// Reads Version under the SharedManagementObjects key and requires major 10 or higher; for
		/// example "10.50.1600.1" splits to major 10 and returns true.
		/// </summary>
		public static bool SMOInstalled()
		{
			bool is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
			bool result;
			// On a 64-bit OS the 64-bit view is opened explicitly so a 32-bit process does not
			// read the redirected WOW6432Node branch.
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default))
			{
				using (RegistryKey versionKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\SharedManagementObjects\\CurrentVersion"))
				{
					if (versionKey == null)
					{
						result = false;
					}
					else
					{
						// A missing value falls back to the empty string, which the length check
						// turns into false.
						string version = Convert.ToString(versionKey.GetValue("Version", string.Empty));
						if (version.Length == 0)
						{
							result = false;
						}
						else
						{
							string[] versionParts = version.Split(new char[]
							{
								'.'
							});
							// A value with no dot, such as "10", is treated as not installed even
							// when the number would pass.
							if (versionParts.Length < 2)
							{
								result = false;
							}
							else
							{
								int major;
								if (int.TryParse(versionParts[0], out major))
								{
									result = (major >= 10);
								}
								else
								{
									result = false;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same pattern, but it reads PatchLevel rather than Version and requires major 6 or
		/// higher.
		/// </summary>
		public static bool MSXML60Installed()
		{
			bool is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
			bool result;
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default))
			{
				using (RegistryKey versionKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\MSXML 6.0 Parser and SDK\\CurrentVersion"))
				{
					if (versionKey == null)
					{
						result = false;
					}
					else
					{
						string version = Convert.ToString(versionKey.GetValue("PatchLevel", string.Empty));
						if (version.Length == 0)
						{
							result = false;
						}
						else
						{
							string[] versionParts = version.Split(new char[]
							{
								'.'
							});
							if (versionParts.Length < 2)
							{
								result = false;
							}
							else
							{
								int major;
								if (int.TryParse(versionParts[0], out major))
								{
									result = (major >= 6);
								}
								else
								{
									result = false;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same pattern on the SQL Native Client key, requiring major 9 or higher.
		/// </summary>
		public static bool SQL2005NClientInstalled()
		{
			bool is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
			bool result;
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default))
			{
				using (RegistryKey versionKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Native Client\\CurrentVersion"))
				{
					if (versionKey == null)
					{
						result = false;
					}
					else
					{
						string version = Convert.ToString(versionKey.GetValue("Version", string.Empty));
						if (version.Length == 0)
						{
							result = false;
						}
						else
						{
							string[] versionParts = version.Split(new char[]
							{
								'.'
							});
							if (versionParts.Length < 2)
							{
								result = false;
							}
							else
							{
								int major;
								if (int.TryParse(versionParts[0], out major))
								{
									result = (major >= 9);
								}
								else
								{
									result = false;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same pattern on the SQLNCLI10 key, requiring major 10 or higher.
		/// </summary>
		public static bool SQL2008NClientInstalled()
		{
			bool is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
			bool result;
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default))
			{
				using (RegistryKey versionKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\SQLNCLI10\\CurrentVersion"))
				{
					if (versionKey == null)
					{
						result = false;
					}
					else
					{
						string version = Convert.ToString(versionKey.GetValue("Version", string.Empty));
						if (version.Length == 0)
						{
							result = false;
						}
						else
						{
							string[] versionParts = version.Split(new char[]
							{
								'.'
							});
							if (versionParts.Length < 2)
							{
								result = false;
							}
							else
							{
								int major;
								if (int.TryParse(versionParts[0], out major))
								{
									result = (major >= 10);
								}
								else
								{
									result = false;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same pattern on the System CLR Types key under SQL Server 2008 Redist, requiring major
		/// 10 or higher.
		/// </summary>
		public static bool SQL2008CLRTypesInstalled()
		{
			bool is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
			bool result;
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default))
			{
				using (RegistryKey versionKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server 2008 Redist\\SQL Server System CLR Types\\CurrentVersion"))
				{
					if (versionKey == null)
					{
						result = false;
					}
					else
					{
						string version = Convert.ToString(versionKey.GetValue("Version", string.Empty));
						if (version.Length == 0)
						{
							result = false;
						}
						else
						{
							string[] versionParts = version.Split(new char[]
							{
								'.'
							});
							if (versionParts.Length < 2)
							{
								result = false;
							}
							else
							{
								int major;
								if (int.TryParse(versionParts[0], out major))
								{
									result = (major >= 10);
								}
								else
								{
									result = false;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true at once when SMO already passes its check. Otherwise each step runs its
		/// installer only when its check fails, because &amp;&amp; short-circuits, and returns
		/// false if that installer exits non-zero.
		/// </summary>
		public static bool InstallFuncPack()
		{
			if (SQL2008R2FuncUtility.SMOInstalled())
			{
				return true;
			}
			// This value forms the file suffix; for example, on a 64-bit OS the native client
			// package is "sqlncli_x64.msi", and otherwise it is "sqlncli_x86.msi".
			string platform = Environment.Is64BitOperatingSystem ? "64" : "86";
			// The MSXML step applies only when the OS major version is below 6, and it always runs
			// the x86 package whatever the platform.
			if (Environment.OSVersion.Version.Major < 6 && !SQL2008R2FuncUtility.MSXML60Installed()
				&& !ProcessUtility.WaitRun(Path.Combine(PackDownloader.DownloadSaveDir, "msxml6_x86.msi"), string.Empty))
			{
				return false;
			}
			// Either native client version is enough; the package is installed only when both
			// checks fail.
			if (!SQL2008R2FuncUtility.SQL2005NClientInstalled() && !SQL2008R2FuncUtility.SQL2008NClientInstalled()
				&& !ProcessUtility.WaitRun(Path.Combine(PackDownloader.DownloadSaveDir, "sqlncli_x" + platform + ".msi"), string.Empty))
			{
				return false;
			}
			if (!SQL2008R2FuncUtility.SQL2008CLRTypesInstalled()
				&& !ProcessUtility.WaitRun(Path.Combine(PackDownloader.DownloadSaveDir, "SQLSysClrTypes_x" + platform + ".msi"), string.Empty))
			{
				return false;
			}
			// SMO is installed last, after its prerequisites, and its exit code decides the
			// overall result.
			return ProcessUtility.WaitRun(Path.Combine(PackDownloader.DownloadSaveDir, "SharedManagementObjects_x" + platform + ".msi"), string.Empty);
		}
	}
}
