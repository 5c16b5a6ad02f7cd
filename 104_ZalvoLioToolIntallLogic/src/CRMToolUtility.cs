/*
 * Kills running CRM tool processes by name and starts the tray program; AutoUpgrade uses both
 * around an install.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace ZalvoLio.Tool.IntallLogic
{
    public class CRMToolUtility
    {
        /// <summary>
        /// Compared, ignoring case, against Process.ProcessName, which carries no file extension.
        /// </summary>
        static string[] crmExeLst=new string[]
        {
            "acecrmtray.exe",
	        "acecrmtray",
            "CRMDBBackup.exe",
	        "CRMDBBackup",
            "CRMDBRestore.exe",
	        "CRMDBRestore",
            "CRMDepartmentStyleMove.exe",
	        "CRMDepartmentStyleMove",
            "CRMIStyleMove.exe",
	        "CRMIStyleMove",
            "DataExport.exe",
	        "DataExport",
            "DataImport.exe",
	        "DataImport",
            "DbConfigTool.exe",
	        "DbConfigTool",
            "FormEI.exe",
	        "FormEI",
            "PDogCheck.exe",
	        "PDogCheck",
            "CRMERPDbConfig.exe",
	        "CRMERPDbConfig",
            "OnlineRegister.exe",
	        "OnlineRegister",
            "CRMExeSQL.exe",
	        "CRMExeSQL",
            "HASPUserSetup.exe",
	        "HASPUserSetup",
            "FullIndexServiceControl.exe",
	        "FullIndexServiceControl",
            "STaskServiceControl.exe",
	        "STaskServiceControl",
            "ZalvoLio.Frame.ServiceControl.exe",
	        "ZalvoLio.Frame.ServiceControl",
            "CMRBFSControl.exe",
	        "CMRBFSControl"
        };

        public static void StopAllCrmTool()
        {
            StringComparer cps = new StringComparer();
            foreach(Process p in Process.GetProcesses())
            {
                if(crmExeLst.Contains(p.ProcessName,cps))
                {
                    // Kill ends each matching process without waiting for it to exit.
                    p.Kill();
                }
            }
        }

        public static void StartTray(string FileName)
        {
            // Starts the given path and does not wait for it, e.g. UtilityTools\acecrmtray.exe
            // under the install folder.
            System.Diagnostics.Process.Start(FileName);
        }
    }
}
