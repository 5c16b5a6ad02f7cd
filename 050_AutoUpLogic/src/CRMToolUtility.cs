/*
 * Stops and starts the product's desktop tools. StopAllCrmTool kills every running process whose
 * name is in a fixed list. StartTray launches whatever file it is given.
 */
using ZalvoLio.Frame.Common;
using System;
using System.Linq;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using ICSharpCode.SharpZipLib.Zip;

namespace AutoUpLogic
{
    public class CRMToolUtility
    {

        /// <summary>
        /// Each tool is listed both with and without .exe. Process.ProcessName carries no
        /// extension, so the bare form is what a running process reports.
        /// </summary>
        static string[] crmExeLst={
                                "acecrmtray.exe","acecrmtray",
                                "CRMDBBackup.exe","CRMDBBackup",
                                "CRMDBRestore.exe","CRMDBRestore",
                                "CRMDepartmentStyleMove.exe","CRMDepartmentStyleMove",
                                "CRMIStyleMove.exe","CRMIStyleMove",
                                "DataExport.exe","DataExport",
                                "DataImport.exe","DataImport",
                                "DbConfigTool.exe","DbConfigTool",
                                "FormEI.exe","FormEI",
                                "PDogCheck.exe","PDogCheck",
                                "CRMERPDbConfig.exe","CRMERPDbConfig",
                                "OnlineRegister.exe","OnlineRegister",
                                "CRMExeSQL.exe","CRMExeSQL",
                                "HASPUserSetup.exe","HASPUserSetup",
                                "FullIndexServiceControl.exe","FullIndexServiceControl"
                            };

        public static void StopAllCrmTool()
        {
            var comparer = new StringComparer();
            
            foreach (var process in Process.GetProcesses())
            {               
                // Matching uses the comparer instance created above rather than a default string
                // comparison.
                if(crmExeLst.Contains(process.ProcessName,comparer)){
                    // Kill ends the process without letting it close. An exception thrown here
                    // leaves the loop, so later matching processes stay alive.
                    process.Kill();               
                }
            }
        }

        public static void StartTray(String FileName)
        {
            Process.Start(FileName);
        }
    }
}
