/*
 * Console entry point that reads a job-file path and a flag, then runs automatic upgrades. If the
 * flag is true, the path is used directly as one config file. Otherwise it is read as a job list,
 * and each job's config file is upgraded in list order. For each config, the connection string is
 * decrypted and the install directory is taken from two levels above the file; both go to
 * AutoUpgrade.
 */
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Log;
using ZalvoLio.Tool.IntallLogic;
using System;
using System.IO;
using System.Linq;

namespace ZalvoLio.Tool.Upgrade
{
    public class Upgrade
    {
        /// <summary>
        /// These static fields are overwritten by each AutoUpgradeInvoking call, so they hold the
        /// most recent job's values.
        /// </summary>
        private static string jobFile;
        private static string dbconstr;
        private static string installdir;
        private bool isDefaultFile = false;

        /// <summary>
        /// Building an instance runs the whole upgrade; isDefaultFile is assigned first because
        /// CheckJobXmlFile reads it.
        /// </summary>
        public Upgrade(string jobfile,bool isDefault)
        {
            jobFile = jobfile;
            isDefaultFile = isDefault;
            CheckJobXmlFile(jobfile);
        }
        static void Main(string[] args)
        {
            if (args.Length==2)
            {
                //启动参数两个，用于传入升级工具文件名
                CrmLogger.Write(string.Format("任务文件{0}", args[0]));
                // Convert.ToBoolean accepts "True" or "false" in any letter case.
                Upgrade upgrade = new Upgrade(args[0], Convert.ToBoolean(args[1]));
            }
            else
            {
                CrmLogger.Write(string.Format("指定参数{0}不正确", string.Join(" ", args)));
            }
        }

        /// <summary>
        /// 检查任务文件xml
        /// </summary>
        /// <param name="jobfile"></param>
        private void CheckJobXmlFile(string jobfile)
        {
            CrmLogger.Write(string.Format("检查XML文件路径:{0}", jobfile));
            try
            {
                if (!isDefaultFile)
                {
                    ResolveJobXml(jobfile);
                }
                else
                {
                    //按照路径直接升级
                    AutoUpgradeInvoking(jobfile, true);
                }
            }
            catch(Exception ex)
            {
                //任务错误直接退出程序。
                CrmLogger.Write(string.Format("检查XML文件路径:{0},发现异常，异常信息{1}", jobfile, ex.Message));
                // Any failure in any job ends the process with exit code 0, skipping all later
                // jobs.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 解析任务xml文件。
        /// </summary>
        /// <param name="jobfile"></param>
        private void ResolveJobXml(string jobfile)
        {
            CrmLogger.Write(string.Format("解析XML文件路径：{0}", jobfile));
            
            var jobinfo= XmlSerializerHelper<CRMJobList>.GetSettings(jobfile);
            // A missing or empty Job list upgrades nothing.
            if (jobinfo.Job!=null&&jobinfo.Job.Count>0)
            {
                int i = 0;
                foreach (var job in jobinfo.Job)
                {
                    var jobdesc = string.Format("任务{0}", job.JobName);
                    // With three jobs, i is 0, 1 and 2, so only the first job also upgrades the
                    // tool.
                    AutoUpgradeInvoking(job.ConfigFile, i == 0, jobdesc);
                    i++;
                }
            }
        }

        /// <summary>
        /// 执行升级任务
        /// </summary>
        /// <param name="isUpgradeTool">是否升级优品每次升级是否升级优品工具</param>
        private void AutoUpgradeInvoking(string configFile,bool isUpgradeTool,string job="")
        {
            if (!File.Exists(configFile))
            {
                // This exception is caught in CheckJobXmlFile, which logs it and exits.
                throw new Exception(string.Format("指定的CRM配置文件{0}不存在", configFile));
            }
            //解密数据连接串
            dbconstr = DbConfig.Decrypt(XmlSerializerHelper<Setting>.GetSettings(configFile).DBConfigInfo.ConStr);
            // For example, C:\App\Config\crm.xml yields C:\App as the install directory.
            installdir= Path.GetDirectoryName(Path.GetDirectoryName(configFile)).Replace("\\","\\");
            CrmLogger.Write(string.Format("{0}软件自动升级", job==""?"任务默认":job));
            AutoUpgrade autoupgrade = new AutoUpgrade(dbconstr, installdir, isUpgradeTool);
            autoupgrade.StartAutoUpgrade();
        }
    }
}
