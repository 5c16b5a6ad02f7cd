/*
 * Runs as a Windows service, or as a console process, that schedules recurring Quartz jobs and
 * starts file and audio conversion managers for the configuration files it finds. StartService
 * finds a job file through GetConfig and either reads it as a list of entries or uses it as one
 * configuration. For each configuration it registers the job suite and creates the preview and
 * audio managers, then adds one upgrade job, starts the scheduler and starts the managers.
 * StopService reverses this by shutting the scheduler down, stopping every manager and nulling the
 * fields, so a later StartService begins from empty state. Service control events map onto these
 * two methods, and Main picks install, uninstall, console or service mode from one command-line
 * switch.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.IO;
using Quartz.Impl;
using Quartz;
using System.Reflection;
using ZalvoLio.Tool.QuartzJob;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.FileFormatTransfer;
using ZalvoLio.Frame.AudioFormatTransfer;

namespace ZalvoLio.Frame.Service
{
    public partial class ScheduleService : ServiceBase
    {
        /// <summary>
        /// StartService assigns a new scheduler on each call, and StopService sets it back to null.
        /// Null also means no scheduler was ever created, which StopService checks before shutting
        /// down.
        /// </summary>
        private IScheduler Scheduler = null;
        /// <summary>
        /// The Create methods create the three manager lists on their first add, and StartService
        /// fills them once per configuration. StopService resets them to null. Entries are only
        /// appended, so StartService expects these lists to be null, either never created or reset
        /// by StopService.
        /// </summary>
        private List<Annex2PreviewManager> annex2preview = null;
        private List<AudioFormatTransferManager> audioformattransfermanager = null;
        private List<AudioFormatTransferPreviewManager>
            audioformattransferpreviewmanager = null;

        private string jobfile = null;//单位CRM定时任务配置XML文件路径
        /// <summary>
        /// When true, StartService treats jobfile as one configuration file instead of a job list,
        /// and the upgrade job receives both values.
        /// </summary>
        private bool isDefault = false;//是否使用初始化的crm 系统默认配置文件 setup.config 配置文件

        public ScheduleService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets jobfile and isDefault, preferring crmjobs.xml beside the executable and falling
        /// back to the setup file two directories up. When neither exists it logs and throws, so
        /// StartService stops before any scheduler is created. Example: with base directory
        /// X\bin\Release\, the fallback X\bin\Release\..\..\webroot\setup.config is normalised by
        /// FileInfo.FullName to X\webroot\setup.config.
        /// </summary>
        private void GetConfig()
        {
            // Reset on each call so that a restart which finds crmjobs.xml again does not keep the
            // fallback flag from an earlier run.
            isDefault = false;
            jobfile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "crmjobs.xml");
            if (!File.Exists(jobfile))
            {
                jobfile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\webroot\\setup.config");
                isDefault = true;
                if (!File.Exists(jobfile))
                {
                    Frame.Log.CrmLogger.Write("CRM任务配置文件crmjobs.xml或CRM配置文件没有发现，请重新配置！");
                    // The exception propagates out of StartService, and so out of OnStart,
                    // OnContinue or the restart command.
                    throw new Exception("CRM任务配置文件crmjobs.xml或CRM配置文件没有发现，请重新配置！");
                }
                else
                {
                    FileInfo fif = new FileInfo(jobfile);
                    jobfile = fif.FullName;
                }
            }
        }

        /// <summary>
        /// Registers ten job/trigger pairs for one configuration, each carrying the configuration
        /// path and an SMS flag in its JobDataMap. Job names are "label--jobname" inside a group
        /// named after the label, so several configurations share the same groups. Two entries with
        /// the same jobname would give the same job key, and Quartz rejects the second ScheduleJob
        /// with an exception, which aborts startup.
        /// </summary>
        private void CreateCRMJobSuite(IScheduler s, string ConfigFile, string jobname)
        {

            //数据处理任务，每隔30秒执行一次
            //CRM系统的一些计划任务，包含SMS部分
            IJobDetail job = JobBuilder.Create<DataCommonJob>()
                .WithIdentity(string.Format("{0}--{1}", "数据处理任务", jobname), "[数据处理任务]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS",false )
                .Build();

            // Quartz cron fields are seconds, minutes, hours, day of month, month and day of week.
            // "0/30 * * * * ?" fires at seconds 0 and 30 of every minute. StartNow only sets the
            // earliest start, so nothing fires until StartService calls Scheduler.Start.
            ITrigger trigger = TriggerBuilder.Create().StartNow().WithCronSchedule("0/30 * * * * ?").ForJob(job).Build();
            // GetAwaiter().GetResult() blocks on the task, so a scheduling failure surfaces here
            // as the original exception rather than wrapped in an AggregateException.
            s.ScheduleJob(job, trigger).GetAwaiter().GetResult();


            //CRM和ERP数据同步处理作业，每分钟执行一次

            IJobDetail jobDataSync = JobBuilder.Create<DataSyncJobNew>()
            .WithIdentity(string.Format("{0}--{1}", "ERP数据同步", jobname), "[ERP数据同步]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", false)
                 .Build();

            // 触发器。
            ITrigger triggerDataSync = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0/1 * * * ?").ForJob(jobDataSync).Build();
            // "0 0/1 * * * ?" fires at second 0 of every minute.
            s.ScheduleJob(jobDataSync, triggerDataSync).GetAwaiter().GetResult();


            //全文索引任务，每两分钟执行一次
            IJobDetail jobFullIndex = JobBuilder.Create<FullIndexJob>()
                  .WithIdentity(string.Format("{0}--{1}", "全文索引", jobname), "[全文索引]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", false)
                .Build();

            // 触发器。
            ITrigger triggerFullIndex = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0/2 * * * ?").ForJob(jobFullIndex).Build();
            // "0 0/2 * * * ?" fires at second 0 of minutes 0, 2, 4 and so on of each hour; the
            // mail job below uses the same schedule.
            s.ScheduleJob(jobFullIndex, triggerFullIndex).GetAwaiter().GetResult();

            //收取邮件的任务，每隔两分钟执行一次
            IJobDetail jobCheckMail = JobBuilder.Create<CheckMailJob>()
                  .WithIdentity(string.Format("{0}--{1}", "邮件", jobname), "[邮件]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", false)
                .Build();
            ITrigger triggerCheckMail = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0/2 * * * ?").ForJob(jobCheckMail).Build();
            s.ScheduleJob(jobCheckMail, triggerCheckMail).GetAwaiter().GetResult();

            //发送离线消息，每隔30秒执行一次
            IJobDetail jobSendOfflineMsg = JobBuilder.Create<SendSmsMsgJob>()
                  .WithIdentity(string.Format("{0}--{1}", "发送离线短信消息", jobname), "[发送离线短信消息]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", true)
                .Build();
            // This job and the service fee warning job below are the only two given
            // zalvolio_DisableSMS true; the job classes decide what the flag changes.
            ITrigger triggerSendOfflineMsg = TriggerBuilder.Create().StartNow().WithCronSchedule("0/30 * * * * ?").ForJob(jobSendOfflineMsg).Build();
            s.ScheduleJob(jobSendOfflineMsg, triggerSendOfflineMsg).GetAwaiter().GetResult();

            IJobDetail jobSendRemindMsg = JobBuilder.Create<SendRemindWeiXinMsgJob>()
                  .WithIdentity(string.Format("{0}--{1}", "发送提醒(Remind)微信消息", jobname), "[发送提醒(Remind)微信消息]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", false)
                .Build();
            // Shares the 30-second cadence of the data processing and offline message jobs.
            ITrigger triggerSendRemindMsg = TriggerBuilder.Create().StartNow().WithCronSchedule("0/30 * * * * ?").ForJob(jobSendRemindMsg).Build();
            s.ScheduleJob(jobSendRemindMsg, triggerSendRemindMsg).GetAwaiter().GetResult();

            //版本自动更新检查，每分钟执行一次
            IJobDetail jobCheckNewVersion = JobBuilder.Create<CheckNewVersionJob>()
                  .WithIdentity(string.Format("{0}--{1}", "版本自动更新检查", jobname), "[版本自动更新检查]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", false)
                .Build();
            ITrigger triggerCheckNewVersion = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0/1 * * * ?").ForJob(jobCheckNewVersion).Build();
            s.ScheduleJob(jobCheckNewVersion, triggerCheckNewVersion).GetAwaiter().GetResult();

            //生成微信提醒消息，每天凌晨1点执行一次
            IJobDetail jobMakeSystemWeiXinMessage = JobBuilder.Create<MakeSystemWeiXinMessageJob>()
                  .WithIdentity(string.Format("{0}--{1}", "生成微信预警提醒消息", jobname), "[生成微信预警提醒消息]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", false)
                .Build();
            // "0 0 1 * * ?" fires once a day at 01:00:00 scheduler time; StartNow does not cause
            // an immediate extra run.
            ITrigger triggerMakeSystemWeiXinMessage = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0 1 * * ?").ForJob(jobMakeSystemWeiXinMessage).Build();
            s.ScheduleJob(jobMakeSystemWeiXinMessage, triggerMakeSystemWeiXinMessage).GetAwaiter().GetResult();

            //生成服务收费预警消息，每天中午12点执行一次
            IJobDetail jobSendMaintainWarningMessageJob = JobBuilder.Create<SendServiceFeeWarningMsgJob>()
                  .WithIdentity(string.Format("{0}--{1}", "生成服务收费预警消息", jobname), "[生成服务收费预警消息]")
                .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", true)
                .Build();
            // "0 0 12 * * ?" fires once a day at 12:00:00.
            ITrigger triggerSendMaintainWarningMessageJob = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0 12 * * ?").ForJob(jobSendMaintainWarningMessageJob).Build();
            s.ScheduleJob(jobSendMaintainWarningMessageJob, triggerSendMaintainWarningMessageJob).GetAwaiter().GetResult();


            //帮我吧方面的作业，每10分钟执行一次
            IJobDetail jobBangWoBa = JobBuilder.Create<BangWoBaJob>()
                  .WithIdentity(string.Format("{0}--{1}", "帮我吧服务记录同步", jobname), "[帮我吧服务记录同步]")
                  .UsingJobData("zalvolio_ConfigFile", ConfigFile).UsingJobData("zalvolio_DisableSMS", false)
                  .Build();
            // "0 0/10 * * * ?" fires at minutes 0, 10, 20, 30, 40 and 50 of each hour.
            ITrigger triggerBangWoBa = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0/10 * * * ?").ForJob(jobBangWoBa).Build();
            s.ScheduleJob(jobBangWoBa, triggerBangWoBa).GetAwaiter().GetResult();




        }


        /// <summary>
        /// Keeps a manager only when EnableAnnexPreview reports true at creation time, so a
        /// configuration with preview disabled is dropped here and is never started or stopped.
        /// </summary>
        private void CreateAnnexPreview(string ConfigFile, FileFormat format)
        {
            if (annex2preview == null) annex2preview = new List<Annex2PreviewManager>();
            Annex2PreviewManager annexpreview = new Annex2PreviewManager(ConfigFile, format);
            if (annexpreview.EnableAnnexPreview()) annex2preview.Add(annexpreview);
        }

        /// <summary>
        /// Unlike the annex managers, audio managers are added without any enable check, so both
        /// audio lists get one entry per configuration.
        /// </summary>
        private void CreateAudioTransfer(string ConfigFile, AudioFormat format)
        {
            if (audioformattransfermanager == null) 
                audioformattransfermanager = new List<AudioFormatTransferManager>();
            AudioFormatTransferManager manager = new AudioFormatTransferManager(ConfigFile, format);
            audioformattransfermanager.Add(manager);

        }

        private void CreateAudioTransferPreview(string ConfigFile, AudioFormat format)
        {
            if (audioformattransferpreviewmanager == null) 
                audioformattransferpreviewmanager = new List<AudioFormatTransferPreviewManager>();
            AudioFormatTransferPreviewManager manager = new AudioFormatTransferPreviewManager(ConfigFile, format);
            audioformattransferpreviewmanager.Add(manager);

        }

        /// <summary>
        /// EnableAnnexPreview is checked again before Start. A manager that was enabled at creation
        /// is skipped if it now reports false, but it stays in the list and StopService still stops
        /// it.
        /// </summary>
        private void StartAllAnnexPreview()
        {
            if (annex2preview != null)
                annex2preview.ForEach(item =>
                {
                   if( item.EnableAnnexPreview())
                    item.Start();

                });
        }

        /// <summary>
        /// Starts the audio transfer managers in creation order; a Start that throws ends the
        /// ForEach and leaves later managers unstarted.
        /// </summary>
        private void StartAllAudioTransfer()
        {
            if (audioformattransfermanager != null)
                audioformattransfermanager.ForEach(item =>
                {
                    item.Start();
                });
        }

        private void StartAllAudioTransferPreview()
        {
            if (audioformattransferpreviewmanager != null)
                audioformattransferpreviewmanager.ForEach(item =>
                {
                    item.Start();
                });
        }




        /// <summary>
        /// The order of steps matters. Configuration is resolved first, then every job is
        /// registered, the scheduler is started, and only then are the conversion managers started
        /// and the startup line logged.
        /// </summary>
        private void StartService()
        {
            GetConfig();
            ISchedulerFactory sf = new StdSchedulerFactory();
            Scheduler = sf.GetScheduler().GetAwaiter().GetResult();
            if (!isDefault)
            {
                // Deserialises crmjobs.xml into a CRMJobList. A null or empty Job list registers
                // no per-configuration work, leaving only the upgrade job below. Each CRMJobItem
                // supplies the configuration path handed to every job and manager, and the name
                // that keeps its job keys distinct.
                CRMJobList cjl = XmlSerializerHelper<CRMJobList>.GetSettings(jobfile);
                if (cjl.Job != null)
                {
                    if (cjl.Job.Count > 0)
                    {
                        foreach (CRMJobItem cji in cjl.Job)
                        {
                            CreateCRMJobSuite(Scheduler, cji.ConfigFile, cji.JobName);
                            CreateAnnexPreview(cji.ConfigFile, FileFormat.AdobePDF);
                            CreateAudioTransfer(cji.ConfigFile, AudioFormat.AUDIO_MP3);
                            CreateAudioTransferPreview(cji.ConfigFile, AudioFormat.AUDIO_MP3);
                        }

                    }

                }
            }
            else
            {
                // In fallback mode the setup file itself is the single configuration, registered
                // under a fixed job name.
                FileInfo def_fi = new FileInfo(jobfile);
                CreateCRMJobSuite(Scheduler, def_fi.FullName, "CRM系统默认配置");
                CreateAnnexPreview(def_fi.FullName, FileFormat.AdobePDF);
                CreateAudioTransfer(def_fi.FullName, AudioFormat.AUDIO_MP3);
                CreateAudioTransferPreview(def_fi.FullName, AudioFormat.AUDIO_MP3);
            }

            //版本自动更新作业，每分钟执行一次，版本由服务管理
            IJobDetail jobAutoUpgrade = JobBuilder.Create<AutoUpgradeJob>()
           .WithIdentity("版本自动更新", "[版本自动更新]")
           .UsingJobData("zalvolio_JobFile", jobfile).UsingJobData("zalvolio_JobFileDefault", isDefault)
               .Build();
            // AutoUpgradeJob is registered once per StartService with a fixed key, outside the
            // per-configuration suites. It receives the job file path and the isDefault flag
            // rather than a configuration path, and fires at second 0 of every minute.
            ITrigger triggerAutoUpgrade = TriggerBuilder.Create().StartNow().WithCronSchedule("0 0/1 * * * ?").ForJob(jobAutoUpgrade).Build();
            Scheduler.ScheduleJob(jobAutoUpgrade, triggerAutoUpgrade).GetAwaiter().GetResult();

            // Jobs registered above begin firing only from here.
            Scheduler.Start().GetAwaiter().GetResult();
            StartAllAnnexPreview();
            StartAllAudioTransfer();
            StartAllAudioTransferPreview();

            Frame.Log.CrmLogger.Write("任我行CRM定时任务服务启动！");

        }
        /// <summary>
        /// Shuts Quartz down with waitForJobsToComplete true, so this blocks until running jobs
        /// finish, then stops each manager in each list. The null checks let it run when
        /// StartService never ran or threw before creating the scheduler or a list.
        /// </summary>
        private void StopService()
        {
            if (Scheduler != null)
                Scheduler.Shutdown(true).GetAwaiter().GetResult();
            // Nulling the scheduler and the lists lets the next StartService build a new scheduler
            // and empty lists.
            Scheduler = null;
            if (annex2preview != null)
            annex2preview.ForEach(item =>
            {
                item.Stop();
                item = null;
            });
            annex2preview = null;

            if (audioformattransfermanager != null)
                audioformattransfermanager.ForEach(item =>
                {
                    item.Stop();
                    item = null;
                });
            audioformattransfermanager = null;

            if (audioformattransferpreviewmanager != null)
                audioformattransferpreviewmanager.ForEach(item =>
                {
                    item.Stop();
                    item = null;
                });
            audioformattransferpreviewmanager = null;
        }
        /// <summary>
        /// Command 188 stops and restarts everything inside the running process, re-reading the job
        /// file so edited configuration takes effect. Other command codes reach only the base
        /// handler.
        /// </summary>
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
            if (command == 188)
            {
                StopService();
                StartService();
            }
        }

        /// <summary>
        /// Pause and continue are enabled by CanPauseAndContinue in InitializeComponent and reuse
        /// the full stop and start paths. A pause therefore shuts the scheduler down, and continue
        /// rebuilds it from the job file.
        /// </summary>
        protected override void OnContinue()
        {
            StartService();
        }

        protected override void OnStart(string[] args)
        {
            StartService();
        }

        protected override void OnStop()
        {
            StopService();
        }

        protected override void OnPause()
        {
            StopService();
        }

        /// <summary>
        /// Finds the installed service by a case-insensitive name comparison and takes the first
        /// match. It requests a stop only when the service can stop and is not already stopped or
        /// stopping. WaitForStatus has no timeout, so it blocks until the service reports Stopped.
        /// Errors are logged and swallowed, which lets uninstall proceed.
        /// </summary>
        public static void StopServcice()
        {
            System.ServiceProcess.ServiceController sc = null;
            System.ServiceProcess.ServiceController[] scs = System.ServiceProcess.ServiceController.GetServices();

            for (int i = 0; i < scs.Length; i++)
            {
                if (scs[i].ServiceName.ToLower() == ServiceConst.ServiceInfo.ScheduleTaskServiceName.ToLower())//匹配成功
                {
                    sc = scs[i];
                    break;
                }
            }

            try
            {
                if (sc != null)
                    if (sc.CanStop && sc.Status != System.ServiceProcess.ServiceControllerStatus.Stopped
                        && sc.Status != System.ServiceProcess.ServiceControllerStatus.StopPending)
                    {
                        sc.Stop();
                        sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped);
                    }
            }
            catch (Exception e)
            {
                Frame.Log.CrmLogger.Write("停止服务发生错误" + e.Message);
            }
        }

        /// <summary>
        /// Only a single argument is acted on, and it is upper-cased, so "/s" and "/S" match. "/?",
        /// "/H", any unknown switch, no arguments or several arguments all fall through to help.
        /// "/S" is the switch serviceInstall puts on the registered command line, so the installed
        /// service enters runService.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length == 1)
            {
                switch (args[0].ToUpper())
                {
                    case "/?":
                    case "/H":
                    default:
                        break;
                    case "/I":
                        serviceInstall();
                        return;
                    case "/U":
                        // The running service is stopped first, so uninstall does not remove it
                        // while it is still running.
                        StopServcice();
                        serviceUninstall();
                        return;
                    case "/R":
                        runConsole();
                        return;
                    case "/S":
                        runService();
                        return;
                }
            }
            help();
        }
        /// <summary>
        /// Lists /i, /u and /r; the /s service switch is not printed.
        /// </summary>
        private static void help()
        {
            System.Console.WriteLine("命令行参数:");
            System.Console.WriteLine("\t/i\t安装服务");
            System.Console.WriteLine("\t/u\t卸载服务");
            System.Console.WriteLine("\t/r\t运行程序");
        }

        /// <summary>
        /// ServiceBase.Run blocks while the service runs and dispatches control events to the
        /// overrides above.
        /// </summary>
        private static void runService()
        {
            ZalvoLio.Frame.Log.CrmLogger.Write("启动" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + ".");
            ServiceBase.Run(new ScheduleService());
        }
        /// <summary>
        /// Runs the same startup path inside the current process by calling OnStart directly; null
        /// is passed because OnStart does not read its arguments. It then blocks until Enter is
        /// pressed, after which Main returns.
        /// </summary>
        private static void runConsole()
        {
            ScheduleService service = new ScheduleService();
            service.OnStart(null);
            System.Console.WriteLine("按回车键中止程序！");
            System.Console.ReadLine();
        }
        /// <summary>
        /// A false result from UnInstallService prints an error, but the completion line is still
        /// logged. Exceptions go only to the log, not to the console.
        /// </summary>
        private static void serviceUninstall()
        {
            ZalvoLio.IMServer.Installation.DirectServiceInstaller installer = new ZalvoLio.IMServer.Installation.DirectServiceInstaller();
            try
            {
                if (installer.UnInstallService(ServiceConst.ServiceInfo.ScheduleTaskServiceName))
                {
                    System.Console.WriteLine(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "被卸载.");
                }
                else
                {
                    System.Console.WriteLine("卸载" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误.");
                }
                Frame.Log.CrmLogger.Write("卸载" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "完成");
            }
            catch (Exception e)
            {
                Frame.Log.CrmLogger.Write("卸载" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误：" + e.Message);
            }
        }
        private static void serviceInstall()
        {
            ZalvoLio.IMServer.Installation.DirectServiceInstaller installer = new ZalvoLio.IMServer.Installation.DirectServiceInstaller();
            // The path is quoted so that a location containing spaces stays one token, and " /s"
            // routes the registered command line into Main's service branch. Example: X\svc.exe
            // becomes "X\svc.exe" /s.
            string servAssemblyFile = "\"" + Assembly.GetExecutingAssembly().Location + "\" /s";
            try
            {
                // Follows the same reporting pattern as uninstall: false prints an error, the
                // completion line is logged either way, and exceptions go only to the log.
                if (installer.InstallService(servAssemblyFile, ServiceConst.ServiceInfo.ScheduleTaskServiceName, ServiceConst.ServiceInfo.ScheduleTaskDisplayName, "任我行CRM定时服务"))
                {
                    System.Console.WriteLine(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "安装完成.");
                }
                else
                {
                    System.Console.WriteLine("安装" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "服务发生错误.");
                }

                Frame.Log.CrmLogger.Write("安装" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "完成");
            }
            catch (Exception e)
            {
                Frame.Log.CrmLogger.Write("安装" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误：" + e.Message);
            }
        }



    }
}
