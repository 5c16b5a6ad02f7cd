/*
 * Quartz job that runs an upgrade check against the database and install directory from the
 * trigger context, logging before and after. It returns early when the base class's trigger check
 * yields null, and it does not catch exceptions itself.
 */
using System;
using Quartz;
using ZalvoLio.Frame.Log;
using ZalvoLio.Tool.IntallLogic;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;


namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 检查软件新版本任务
    /// </summary>
    public class CheckNewVersionJob : CRMJob
    {
        public override void Execute(IJobExecutionContext context)
        {
            var _crm = CheckTriggerData(context);
            if (_crm == null) { return; }

            CrmLogger.Write(string.Format("{0}软件自动升级检查", _crm.Job));

            // The two GetDirectoryName calls go up two levels, so D:\site\web\Web.config gives
            // D:\site.
            AutoUpgrade autoUpgrade = new AutoUpgrade(_crm.DbConnectionStr, Path.GetDirectoryName(Path.GetDirectoryName(_crm.WebConfig)).Replace("\\", @"\"), false);
            autoUpgrade.CheckAutoUpgrade();

            CrmLogger.Write(string.Format("{0}软件自动升级检查完成", _crm.Job));
        }
    }
}
