/*
 * Hands interunit records from one employee to another and reads the resulting hand-over log.
 * Transfer passes the chosen type IDs and every hand-over option to the spCRM_InterunitHandOver
 * stored procedure, with the current user as the operator. SelectTransferHistory and HasTransfer
 * then read CRM_InterunitSaleTaskMoveLog for one interunit. All three methods share the same error
 * handling: CrmCustomException is rethrown as is, while database and other errors are logged and
 * wrapped in ProgramException.
 */
#region 命名空间引用声明
using System;
using System.Collections.Generic;
using ZalvoLio.Frame.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Db;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.Config;
using System.Data.SqlClient;
using System.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;
#endregion
namespace ZalvoLio.DAL
{
    /// <summary>
    /// InterunitTransferManageDAL
    /// </summary>
    /// <remarks>
    /// 往来单位移交管理  数据访问类
    /// </remarks>
    public class InterunitTransferManageDAL : CrmDalBase
    {
        #region 往来单位移交
        /// <summary>
        /// 往来单位移交
        /// </summary>
        public void Transfer(List<string> typeIds, InterunitHandOverParameterInfo cfg)
        {
            try
            {
                // The using block disposes the command after the procedure runs or throws.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitHandOver"))
                {
                    // The IDs go to the procedure as one comma-separated string, e.g. ["A1", "B2"]
                    // becomes "A1,B2". An empty list sends an empty string, and a null list makes
                    // string.Join throw ArgumentNullException, which the general catch logs and
                    // wraps.
                    DbInstance.AddInParameter(cmd, "@chvTypeIDList", DbType.String, string.Join(",", typeIds));           //往来单位类型ID列表
                    // Each IsHandOver flag from cfg is sent as a Boolean and selects whether that
                    // kind of related data moves with the interunit; how each flag is applied is
                    // left to the stored procedure.
                    DbInstance.AddInParameter(cmd, "@chvIsSelectActivity", DbType.Boolean, cfg.IsHandOverActivity);             //客户活动是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectSchedule", DbType.Boolean, cfg.IsHandOverSchedule);             //客户日程是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectSalesTask", DbType.Boolean, cfg.IsHandOverSalesTask);             //客户销售任务是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectLinkMan", DbType.Boolean, cfg.IsHandOverLinkMan);               //客户联系人是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectSalesRegister", DbType.Boolean, cfg.IsHandOverSalesRegister);          //销售登记是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectFee", DbType.Boolean, cfg.IsHandOverFee);                   //回收款是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectNotepaper", DbType.Boolean, cfg.IsHandOverNotepaper);             //记事本是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectService", DbType.Boolean, cfg.IsHandOverService);               //客服信息是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectContract", DbType.Boolean, cfg.IsHandOverContract);              //合同信息是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectPrice", DbType.Boolean, cfg.IsHandOverPrice);                  //报价信息是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectBusinessActivity", DbType.Boolean, cfg.IsHandOverBusinessActivity);       //单位商机是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectUploadfile", DbType.Boolean, cfg.IsHandOverUploadfile);            //客户文件是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectArticle", DbType.Boolean, cfg.IsHandOverArticle);               //知识库文件是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectReport", DbType.Boolean, cfg.IsHandOverReport);                //知识库资讯是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectMyTask", DbType.Boolean, cfg.IsHandOverMyTask);                //待办任务是否移交
                    DbInstance.AddInParameter(cmd, "@chvIsSelectMyPlan", DbType.Boolean, cfg.IsHandOverMyPlan);                //行动计划是否移交
                    // Department values and the department ranges below are passed as strings
                    // straight from cfg, including the @int-prefixed range parameters, so any
                    // parsing happens inside the procedure.
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment", DbType.String, cfg.HandOverDepartment);           //移交部门
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment1", DbType.String, cfg.HandOverDepartment1);         //自营
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment2", DbType.String, cfg.HandOverDepartment2);         //分销
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment3", DbType.String, cfg.HandOverDepartment3);         //生产
                    DbInstance.AddInParameter(cmd, "@chvHandOverDepartment4", DbType.String, cfg.HandOverDepartment4);         //生产
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange", DbType.String, cfg.HandOverDepartmentRange);      //移交部门范围
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange1", DbType.String, cfg.HandOverDepartmentRange1);    //自营
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange2", DbType.String, cfg.HandOverDepartmentRange2);    //分销
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange3", DbType.String, cfg.HandOverDepartmentRange3);    //生产
                    DbInstance.AddInParameter(cmd, "@intHandOverDepartmentRange4", DbType.String, cfg.HandOverDepartmentRange4);    //生产
                    DbInstance.AddInParameter(cmd, "@chvComment", DbType.String, cfg.Comment);                 //移交备注
                    // Only the target employee comes from cfg; the operator on the next line is
                    // taken from the logged-in user supplied by the base class, so callers of this
                    // method cannot choose it.
                    DbInstance.AddInParameter(cmd, "@chvTargetEmployeeTypeID", DbType.String, cfg.TargetEmployeeTypeID);   //移交给ID
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);//移交人ID
                    // No result or row count is read back, so a procedure call that moves nothing
                    // still returns normally.
                    DbInstance.ExecuteNonQuery(cmd);//执行
                }
            }
            catch (CrmCustomException)
            { throw; }
            catch (DbException ex)
            {
                // The logged text joins a localized data-access message with the full exception,
                // while the thrown ProgramException keeps only the message text.
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 移交记录
        /// <summary>
        /// 获取往来单位移交历史记录列表数据
        /// </summary>
        public DataTable SelectTransferHistory(string interunit)
        {
            try
            {
                // LEFT JOINs keep a log row even when an employee or department no longer matches.
                // Missing names become empty strings, except the operator, which falls back to a
                // fixed placeholder text. The filter uses CoObjectTypeID alone, without the
                // CoObject = 'Interunit' test used by HasTransfer, and rows come oldest first by
                // MoveDateTime.
                string sql = @"SELECT  a.[MoveDateTime] ,
                                        a.[Comment] ,
                                        ISNULL(b.[Name], '') AS OldMasterName ,
                                        ISNULL(c.[Name], '') AS NewMasterName ,
                                        ISNULL(d.[Name], '职员名空') AS MoveOperatorName,
                                        ISNULL(e.[Name], '') AS OldDepName ,
                                        ISNULL(f.[Name], '') AS NewDepName

                                FROM    CRM_InterunitSaleTaskMoveLog AS a
                                        LEFT JOIN CRM_Employee AS b ON a.[OldMasterTypeID] = b.[TypeID]
                                        LEFT JOIN CRM_Employee AS c ON a.[NewMasterTypeID] = c.[TypeID]
                                        LEFT JOIN CRM_Employee AS d ON a.[MoveOperator] = d.[TypeID]

                                        LEFT JOIN CRM_Department AS e ON a.[OldDepartmentTypeID] = e.[TypeID]
                                        LEFT JOIN CRM_Department AS f ON a.[NewDepartmentTypeID] = f.[TypeID]


                                WHERE   a.[CoObjectTypeID] = @CoObjectTypeID
                                ORDER BY [MoveDateTime]";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The type ID is bound as a string parameter, so the value is never spliced
                    // into the SQL text.
                    DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String, interunit);
                    // The first table of the result set is returned; an interunit with no log rows
                    // yields an empty table, not null.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            { throw; }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 判断往来单位是否有移交历史记录
        /// <summary>
        /// 判断往来单位是否有移交历史记录
        /// </summary>
        public bool HasTransfer(string interunit)
        {
            try
            {
                // COUNT(*) always returns exactly one row, so the scalar is the number of log rows
                // for this interunit tagged with CoObject 'Interunit'.
                string sql = @"SELECT COUNT(*) AS HandOverLog FROM CRM_InterunitSaleTaskMoveLog WHERE CoObjectTypeID = @CoObjectTypeID AND CoObject = 'Interunit'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String, interunit);
                    object count = DbInstance.ExecuteScalar(cmd);
                    // Two matching rows give 2 and so true, and zero rows give false; the null
                    // check also yields false if no scalar comes back.
                    return count != null && Convert.ToInt32(count) > 0;
                }
            }
            catch (CrmCustomException)
            { throw; }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a count value that cannot be converted, is logged as
                // unknown and wrapped the same way.
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
