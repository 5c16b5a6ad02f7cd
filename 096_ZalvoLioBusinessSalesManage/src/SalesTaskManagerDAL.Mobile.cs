/*
 * Writes a sales task's completion date, final amount and stage onto its CRM_SalesTask row by
 * TypeID in one UPDATE. Errors follow the class's pattern: CrmCustomException passes through
 * unchanged. Database and other failures are logged with a resource text plus the full exception
 * and rethrown as ProgramException carrying the message only.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.SalesManage
{
    public partial class SalesTaskManagerDAL
    {
        /// <summary>
        /// 进展审批通过后更新跟单的完成日期、成交金额与阶段
        /// </summary>
        public void UpdateSalesTaskValue(DateTime? date, decimal? lastMoney, int statusId, string salesTaskTypeId)
        {
            try
            {
                const string sqlStr = @"UPDATE [CRM_SalesTask] SET [CompleteDate] = @date,[LastMoney] = @LastMoney,[StatusID] = @statusId WHERE [TypeID] = @salesTaskTypeId";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(sqlCommand, "@date", DbType.DateTime, date);
                    // A null amount is written as 0, not as NULL.
                    DbInstance.AddInParameter(sqlCommand, "@LastMoney", DbType.Decimal, lastMoney ?? 0);
                    DbInstance.AddInParameter(sqlCommand, "@statusId", DbType.Int32, statusId);
                    DbInstance.AddInParameter(sqlCommand, "@salesTaskTypeId", DbType.String, salesTaskTypeId);
                    // An unknown TypeID matches no row and raises no error.
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
