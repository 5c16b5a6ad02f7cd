/*
 * Quartz job that starts an external upgrade program from the AutoUpgrade folder beside this
 * assembly. It passes the program a quoted job file path and a True/False flag, both read from the
 * job data map. It does nothing if the data map is null, if either key is missing, or if a process
 * named ZalvoLio.Tool.Upgrade is already running. The Quartz 3 interface method calls the
 * synchronous Execute and then returns a completed task, and any exception is logged and
 * swallowed.
 */
using System;
using Quartz;
using ZalvoLio.Frame.Log;
using System.IO;
using System.Reflection;
using ZalvoLio.Frame.SMSService;

namespace ZalvoLio.Tool.QuartzJob
{
    #region 批次任务基础
    public class AutoUpgradeJob: IJob
    {
        // Quartz 3: IJob.Execute returns a Task; the job runs synchronously
        System.Threading.Tasks.Task IJob.Execute(IJobExecutionContext context) { Execute(context); return System.Threading.Tasks.Task.CompletedTask; }

        /// <summary>
        /// Returns as soon as the upgrade process has been started, without waiting for it. Both
        /// data map keys must be present, otherwise the method logs which one is missing and
        /// returns.
        /// </summary>
        public void Execute(IJobExecutionContext context)
        {
            string _currentJobInfo = string.Format("任务{0}", context.JobDetail.Key);
          
            CrmLogger.Write(string.Format("{0}数据检查", _currentJobInfo));

            if (context.JobDetail.JobDataMap != null)
            {
                try
                {

                    if (!context.JobDetail.JobDataMap.ContainsKey("zalvolio_JobFile"))
                    {
                        CrmLogger.Write(string.Format("任务文件不存在{0}", _currentJobInfo));
                        return;
                    }

                    if (!context.JobDetail.JobDataMap.ContainsKey("zalvolio_JobFileDefault"))
                    {
                        CrmLogger.Write(string.Format("任务文件默认值不存在{0}", _currentJobInfo));
                        return;
                    }

                    string jobFile = context.JobDetail.JobDataMap["zalvolio_JobFile"].ToString();
                    // Convert.ToBoolean accepts a bool or the strings "True"/"False" in any case.
                    // Any other value throws and is logged by the catch below.
                    bool isDefault = Convert.ToBoolean(context.JobDetail.JobDataMap["zalvolio_JobFileDefault"]);

                    // 检查升级
                    if (System.Diagnostics.Process.GetProcessesByName("ZalvoLio.Tool.Upgrade").Length != 0)
                    {
                        CrmLogger.Write(string.Format("任务{0}自动升级正在运行中", _currentJobInfo));
                        return;
                    }

                    // Cuts the assembly path at its last backslash, so C:\svc\Job.dll gives
                    // C:\svc. The upgrader is then looked for in C:\svc\AutoUpgrade.
                    string assemblyDir = System.Reflection.Assembly.GetExecutingAssembly().Location.Substring(0, System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf("\\"));

                    CrmLogger.Write(string.Format("任务文件{0}", jobFile));
                    CrmLogger.Write(string.Format("自动升级程序{0}", Path.Combine(assemblyDir, @"AutoUpgrade", @"ZalvoLio.Tool.Upgrade.exe")));


                    // 启动升级进程
                    ZalvoLio.Tool.IntallLogic.ProcessUtility.Run( Path.Combine(assemblyDir, @"AutoUpgrade", @"ZalvoLio.Tool.Upgrade.exe"),  "\"" + jobFile+"\" " + isDefault.ToString());

                }
                catch (Exception ex)
                {

                    CrmLogger.Write(string.Format("{0}初始化任务上下文发生错误：{1}", _currentJobInfo, ex.Message));
                }
            }

        }
    }

    #endregion

}
