/*
 * Runs a series of scheduled database maintenance steps against the connection string that the
 * trigger supplies, one after another inside a single try block. Four stored procedures run on
 * every firing. Routine scheduling, the yearly lunar-to-solar birthday conversion and birthday
 * message generation run only when a query against CRM_SystemParameter says they are due. Those
 * checks are kept as SQL text in the fields and in one inline query, and each is read with
 * ExecuteScalar.
 */
using System;
using System.Linq;
using Quartz;
using ZalvoLio.Tool.QuartzJob;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Log;


namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 系统数据定时通用任务（清除过期登录信息，过期消息、清除客户共享信息，回收客户公共池，工作流超时、例行工作）
    /// </summary>
    public class DataCommonJob : CRMJob
    {
        /// <summary>
        /// Returns a row only when the RoutineExec Value is a date at least one day before the
        /// current time shifted back by ExtraInfo hours. For example, with ExtraInfo 6 and
        /// yesterday's date stored, the check fails at 03:00 today (21:00 yesterday, difference 0)
        /// and passes at 07:00 (difference 1). A NULL ExtraInfo makes the comparison unknown, so no
        /// row is returned.
        /// </summary>
        private string routinesql = @"DECLARE @hourSpan INT
                    SELECT @hourSpan=CAST(ExtraInfo AS INT) FROM CRM_SystemParameter WHERE Parameter = 'RoutineExec'
                    SELECT 1 FROM CRM_SystemParameter WHERE (Parameter = 'RoutineExec') AND (isdate([Value]) = 1) AND (DATEDIFF(d, [Value], DATEADD(hh,-@hourSpan,GETDATE())) >= 1)";

        /// <summary>
        /// Only rows with IsSL = 0, a LunarBirthDay and a non-leap SolarMonthData entry for the
        /// current year and lunar month are updated. Other rows keep their BirthDay. The result is
        /// 1900-1-30 plus presumdays plus the lunar day, so presumdays 100 and day 5 give
        /// 1900-5-15. Storing the year afterwards stops the conversion from running again that
        /// year.
        /// </summary>
        private string birthdaycalSql=@"           
                    DECLARE @Year INT;
	                SET @Year=YEAR(GETDATE());
	
	                UPDATE dbo.CRM_LinkMan 
	                SET BirthDay=dateadd(d,b.presumdays+datepart(d,a.LunarBirthDay),'1900-1-30')
	                FROM dbo.CRM_LinkMan AS a 
	                INNER JOIN dbo.CRM_SolarMonthData b ON a.IsSL = 0 AND a.LunarBirthDay IS NOT NULL AND datepart(m,a.LunarBirthDay) = b.monthid AND b.Leap=0  and b.yearid=@Year
                    
                    UPDATE dbo.CRM_DefaultLinkman 
	                SET BirthDay=dateadd(d,b.presumdays+datepart(d,a.LunarBirthDay),'1900-1-30')
	                FROM dbo.CRM_DefaultLinkman AS a 
	                INNER JOIN dbo.CRM_SolarMonthData b ON a.IsSL = 0 AND a.LunarBirthDay IS NOT NULL AND datepart(m,a.LunarBirthDay) = b.monthid AND b.Leap=0  and b.yearid=@Year
                    if exists(select 1 from CRM_SystemParameter where Parameter='ConvertLunarcalendarToSL')
                        update CRM_SystemParameter set [value]=DATEPART(yyyy,getdate()) where Parameter='ConvertLunarcalendarToSL'
                    else
                        insert CRM_SystemParameter(Parameter,title,[value]) values('ConvertLunarcalendarToSL','当年的生日是否从阴历装换成当年阳历',DATEPART(yyyy,getdate()))
                ";
        /// <summary>
        /// Creates the parameter row with a NULL Value on first use, so an empty or missing Value
        /// counts as due, as does a Value at least one calendar day old.
        /// </summary>
        private string linkmansendmsgsql = @"
            if not exists(select 1 from CRM_SystemParameter where Parameter='SendLinkManBirthDayMsg')
                insert CRM_SystemParameter(Parameter,title,[value]) values('SendLinkManBirthDayMsg','发送联系人生日提醒微信消息到客户经理',NULL)

            SELECT 1 FROM CRM_SystemParameter WHERE Parameter = 'SendLinkManBirthDayMsg' AND (DATEDIFF(d, [Value], GETDATE()) >= 1 OR ISNULL(Value,'') = '')
            ";


        public override void Execute(IJobExecutionContext context)
        {
            // A null context means the trigger data did not pass the base check, so nothing is
            // logged or executed.
            CRMContext ctx = base.CheckTriggerData(context);
            if (ctx == null)
                return;

            CrmLogger.Write(string.Format("{0}系统数据定时通用任务（清除过期登录信息，过期消息、清除客户共享信息，回收客户公共池，工作流超时、例行工作）开始执行", ctx.Job));

            SqlDatabase sqlDb = new SqlDatabase(ctx.DbConnectionStr);
            try
            {
                CrmLogger.Write(string.Format("{0}删除操作员过期登陆信息，和多余的消息开始", ctx.Job));
                // These four procedures run on every firing and in this fixed order, before any of
                // the conditional steps.
                DbCommand dc=sqlDb.GetStoredProcCommand("spCRM_DelSystemOverMaxMsg");
                sqlDb.ExecuteNonQuery(dc);
                CrmLogger.Write(string.Format("{0}删除操作员过期登陆信息，和多余的消息结束", ctx.Job));

                CrmLogger.Write(string.Format("{0}清除过期客户共享信息开始", ctx.Job));
                DbCommand dc1 =sqlDb.GetStoredProcCommand("spCRM_ClearObjectShareForTimer");
                sqlDb.ExecuteNonQuery(dc1);
                CrmLogger.Write(string.Format("{0}清除过期客户共享信息结束", ctx.Job));

                CrmLogger.Write(string.Format("{0}客户公共池回收客户、服务请求自动评价开始", ctx.Job));
                DbCommand dc2=sqlDb.GetStoredProcCommand("spCrm_CommonTimeTask");
                sqlDb.ExecuteNonQuery(dc2);
                CrmLogger.Write(string.Format("{0}客户公共池回收客户、服务请求自动评价结束", ctx.Job));

                CrmLogger.Write(string.Format("{0}工作流超时检查开始", ctx.Job));
                DbCommand dc3=   sqlDb.GetStoredProcCommand("spCRM_WFUpdateTimeout");
                sqlDb.ExecuteNonQuery(dc3);
                CrmLogger.Write(string.Format("{0}工作流超时检查结束", ctx.Job));

                CrmLogger.Write(string.Format("{0}例行工作检查开始", ctx.Job));
                object objroutine = sqlDb.ExecuteScalar(CommandType.Text, routinesql);
                // ExecuteScalar yields null when the query returns no row, which is how "not due"
                // reaches this test.
                if (objroutine != null && Convert.ToInt32(objroutine) == 1)
                {
                    DbCommand dc4=sqlDb.GetStoredProcCommand("spCRM_RoutineToSechdule");
                    sqlDb.ExecuteNonQuery(dc4);
                }
                CrmLogger.Write(string.Format("{0}例行工作检查结束", ctx.Job));

                CrmLogger.Write(string.Format("{0}检查是否需要将联系人生日从阴历转成当年的阳历开始", ctx.Job));
                DbCommand dc6 =sqlDb.GetSqlStringCommand(@"if Exists(select * from CRM_SystemParameter where Parameter='ConvertLunarcalendarToSL' and Value=DATEPART(yyyy,getdate()))
                                                                select 1
                                                           else
                                                                select 0
                                                        ");
                // Only the value 1 counts as "already converted"; any other result, including a
                // scalar of 0, triggers the conversion below. The log text maps true to "no
                // conversion needed".
                bool alreadyConverted = Convert.ToInt32(sqlDb.ExecuteScalar(dc6)) == 1;
                CrmLogger.Write(string.Format("{0}检查是否需要将联系人生日从阴历转成当年的阳历结束，检查结果：" + (alreadyConverted ? "不需要转换" : "需要转换"), ctx.Job));

                // The conversion depends on the yearly flag, not on the daily routine check above
                // it.
                if (!alreadyConverted)
                {
                    CrmLogger.Write(string.Format("{0}当年生日从阴历转成当年的阳历开始", ctx.Job));
                    //处理联系人生日
                    using(DbCommand dc5=sqlDb.GetSqlStringCommand(birthdaycalSql)){
                    sqlDb.ExecuteNonQuery(dc5);
                    }
                    CrmLogger.Write(string.Format("{0}当年生日从阴历转成当年的阳历结束", ctx.Job));
                }

                CrmLogger.Write(string.Format("{0}联系人生日提醒微信消息生成开始", ctx.Job));
                // The same variable is reused for the birthday-message check. The earlier routine
                // result is no longer needed at this point.
                objroutine=sqlDb.ExecuteScalar(CommandType.Text, linkmansendmsgsql);
                if (objroutine != null && Convert.ToInt32(objroutine) == 1)
                {
                    DbCommand dc7 =sqlDb.GetStoredProcCommand("spCRM_SendWeiXinMsgByLinkManBirthday");
                    sqlDb.ExecuteNonQuery(dc7);
                }
                CrmLogger.Write(string.Format("{0}联系人生日提醒微信消息生成结束", ctx.Job));

                CrmLogger.Write(
                    string.Format("{0}系统数据定时通用任务（清除过期登录信息，过期消息、清除客户共享信息，回收客户公共池，工作流超时、例行工作）执行完成", ctx.Job));
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so any step after the failing one is
                // skipped on this firing.
                CrmLogger.Write(
                    string.Format("{0}系统数据定时通用任务（清除过期登录信息，过期消息、清除客户共享信息，回收客户公共池，工作流超时、例行工作）发生错误：" + ex.Message,
                                  ctx.Job));
            }
        }
    }
}
