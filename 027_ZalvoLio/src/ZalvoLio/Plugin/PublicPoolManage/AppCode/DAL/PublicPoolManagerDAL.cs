/*
 * Reads and writes the database tables behind a public customer pool: pool settings, per-employee
 * usage limits, the users assigned to each style, customer-to-employee allocations, the move log,
 * and moves of customers into and out of the pool. Each method builds one command on the inherited
 * DbInstance, using either inline SQL or a named stored procedure. It binds its arguments, runs
 * the command, and returns a DataTable, a single row, a scalar, a flag or nothing. Methods that
 * act on many IDs reuse one command and reset one or two parameters per item, so the command runs
 * once per ID. Paged queries write their total row count back into the filter object they receive.
 * Apart from StyleMove, every method logs database and unexpected failures and rethrows them as
 * ProgramException, while CrmCustomException passes through untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.Model;
using System.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.PubBusiness.TreeManage;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.DAL
{
    /// <summary>
    /// Holds no fields of its own; all database access goes through the inherited DbInstance.
    /// StyleMove is the only public method without the three-tier catch, so callers of every other
    /// method see either their CrmCustomException unchanged or a ProgramException after the failure
    /// has been logged.
    /// </summary>
    public class PublicPoolManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Repoints every stored reference to a style from oldStyle to newStyle in the three plugin
        /// tables that carry a style ID. It has no catch block, so a database error reaches the
        /// caller as the provider's own exception and is not logged here.
        /// </summary>
        public void StyleMove(string oldStyle, string newStyle)
        {
            // The three updates are sent as one batch in a single round trip. Rows whose style ID
            // equals neither value are untouched, and when oldStyle equals newStyle the statements
            // rewrite matching rows with the value they already hold.
            string sql = @"
                update T_ZalvoLioPliugin_PublicPool_MaxUseSetting set StyleTypeID=@newStyle where StyleTypeID=@oldStyle;
                update T_ZalvoLioPliugin_PublicPool_Setting set StyleTypeId=@newStyle where StyleTypeId=@oldStyle;
                update T_ZalvoLioPliugin_PublicPool_Manager set StyleTypeID=@newStyle where StyleTypeID=@oldStyle;
            ";
            using (DbCommand dc = this.DbInstance.GetSqlStringCommand(sql))
            {
                // Parameters are matched to the batch by name, so the order in which newStyle and
                // oldStyle are added has no effect on which value lands where.
                this.DbInstance.AddInParameter(dc, "newStyle", DbType.String, newStyle);
                this.DbInstance.AddInParameter(dc, "oldStyle", DbType.String, oldStyle);                
                this.DbInstance.ExecuteNonQuery(dc);
            }
        }

        /// <summary>
        /// 获取公共池总数信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectStyleTotal()
        {
            // Error policy shared by every method below: a CrmCustomException is rethrown as is. A
            // DbException is logged with the data-access message plus the full exception text, and
            // any other exception is logged with the unknown-error message. Both of those are
            // replaced by a ProgramException that carries only the original message, so the stack
            // trace and exception type survive only in the log.
            try
            {
                using (DbCommand dc = DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_SelectPoolTotal"))
                {
                    // The procedure takes no parameters. Only its first result set is returned,
                    // and any further result sets it produces are dropped with the DataSet.
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the business exception's original stack trace instead of
                // resetting it here.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断客户是否允许被领用
        /// </summary>
        /// <param name="productDays">保护天数</param>
        /// <param name="interunitTypeID">客户ID</param>
        /// <returns></returns>
        public bool AllowReceive(int productDays, string interunitTypeID)
        {
            try
            {
                // DATEDIFF with dd counts calendar-day boundaries between CreateDate and now, and
                // the test is strict. For example, a customer created 10 days ago passes with
                // productDays 7 but fails with productDays 10. A customer ID that matches no row
                // also yields false.
                string strSql = "SELECT 1 FROM dbo.CRM_Interunit WHERE TypeID=@TypeID and DATEDIFF(dd,CreateDate,GETDATE())>@productDays ";
                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "productDays", DbType.Int32, productDays);
                    this.DbInstance.AddInParameter(dc, "TypeID", DbType.String, interunitTypeID);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dc).Tables[0];
                    // Only emptiness matters: any returned row means the customer is past the
                    // given number of days, and no row means it is not.
                    if (dt != null && dt.Rows.Count > 0)
                        return true;
                    else
                        return false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 把客户引用到公共池中
        /// </summary>
        /// <param name="currentUser"></param>
        /// <param name="typeIDs"></param>
        public void MoveToPool(string currentUser,params string[] typeIDs)
        {
            try
            {
                // Each execution adds a pool row only when the customer exists in crm_interunit,
                // recording its current ManagerTypeID as the previous manager and IsAllocation as
                // 0. The log row is inserted regardless, with operation type 4, the mover as
                // handler and the database server's clock as the date.
                string strSql = @"
                    INSERT INTO dbo.T_ZalvoLioPliugin_PublicPool_Pool( InterunitTypeID ,MoveEmployee ,MoveDate,IsAllocation,PublicPool_OldManager)
                    select @InterunitTypeID,@MoveEmployee,@MoveDate,0,ManagerTypeID from crm_interunit where typeid=@InterunitTypeID

	                INSERT INTO dbo.T_ZalvoLioPliugin_PublicPool_Log
	                        ( OperationType ,
	                          HandlerTypeId ,
	                          HandleDate ,
	                          InterunitTypeId ,
	                          EmployeeTypeId ,
	                          IsAutoRecover 
	                        )
	                values(4,@MoveEmployee,GETDATE(),@InterunitTypeID,'',0)

                    ";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The customer parameter starts as a placeholder and is overwritten for each
                    // ID. The mover and the move date stay fixed, so every customer in one call
                    // gets the same DateTime.Now value, captured once and typed as DbType.Date.
                    DbInstance.AddInParameter(dc, "InterunitTypeID", DbType.String, "");
                    DbInstance.AddInParameter(dc, "MoveEmployee", DbType.String, currentUser);
                    DbInstance.AddInParameter(dc, "MoveDate", DbType.Date, DateTime.Now);

                    // A null or empty typeIDs array returns here, after the command is prepared
                    // but before anything runs, so neither pool nor log rows are written.
                    if (typeIDs == null || typeIDs.Length == 0) return;

                    // Runs once per ID. With IDs A and B the batch executes twice, producing up to
                    // two pool rows and two log rows. If B fails, the loop stops with A's rows
                    // already written.
                    foreach (var id in typeIDs)
                    {
                        DbInstance.SetParameterValue(dc, "InterunitTypeID", id);
                        DbInstance.ExecuteNonQuery(dc);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所有单位样式
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="employeeTypeID"></param>
        /// <param name="styleUse"></param>
        /// <returns></returns>
        public DataTable SelectInterunitStyle(TreeTypeInfo typeInfo, string employeeTypeID, InterunitStyleUse styleUse)
        {
            try
            {

                // This Enterprise Library overload takes a procedure name plus positional values.
                // It matches employeeTypeID and the integer value of styleUse to the procedure's
                // parameters by position, not by name, so the procedure must list them in that
                // order.
                return DbInstance.ExecuteDataSet("P_ZalvoLioPliugin_PublicPool_SelectInterunitStyle"
                    , employeeTypeID
                    , (int)styleUse
                ).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查看是否存在调配的客户
        /// </summary>
        /// <param name="interunitTypeID"></param>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public DataTable IsExistsInterunit(string interunitTypeID, string employeeTypeID)
        {
            try
            {
                // Returns the raw result rather than a bool: one row holding 1 for each allocation
                // record that pairs this customer with this employee. Callers test Rows.Count; an
                // empty table means no such allocation exists.
                using (DbCommand dc = this.DbInstance.GetSqlStringCommand("select 1 from T_ZalvoLioPliugin_PublicPool_AllocationInterunit where InterunitTypeID=@interunitTypeID and EmployeeTypeID=@employeeTypeID"))
                {
                    this.DbInstance.AddInParameter(dc, "interunitTypeID", DbType.String, interunitTypeID);
                    this.DbInstance.AddInParameter(dc, "employeeTypeID", DbType.String, employeeTypeID);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查看是否存在调配的客户
        /// </summary>
        /// <param name="interunitTypeID"></param>
        /// <returns></returns>
        public DataTable IsExistsInterunit(string interunitTypeID)
        {
            try
            {
                // Same check without the employee filter: an allocation of the customer to anyone
                // yields rows.
                using (DbCommand dc = this.DbInstance.GetSqlStringCommand("select 1 from T_ZalvoLioPliugin_PublicPool_AllocationInterunit where InterunitTypeID=@interunitTypeID"))
                {
                    this.DbInstance.AddInParameter(dc, "interunitTypeID", DbType.String, interunitTypeID);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 把单位调配给人员
        /// </summary>
        /// <param name="interunitList"></param>
        /// <param name="employeeList"></param>
        public void AllocationInterunit(string currentUser, List<string> interunitList, List<string> employeeList, OperationType operationType, bool NeedChangeInterunitManager)
        {
            try
            {
                // Both lists travel to the procedure as single comma-joined strings. For example,
                // customers C1 and C2 with employee E1 become "C1,C2" and "E1". An empty list
                // becomes an empty string, while a null list throws inside ToArray, which the
                // general catch turns into ProgramException.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_AllocationInterunit"))
                {
                    this.DbInstance.AddInParameter(dc, "currentUser", DbType.String, currentUser);
                    this.DbInstance.AddInParameter(dc, "interunits", DbType.String, String.Join(",", interunitList.ToArray()));
                    this.DbInstance.AddInParameter(dc, "employees", DbType.String, String.Join(",", employeeList.ToArray()));
                    // The operation type travels as its integer value and
                    // NeedChangeInterunitManager as a bit. How either one changes the allocation
                    // is decided inside the procedure.
                    this.DbInstance.AddInParameter(dc, "operationType", DbType.Int32, (int)operationType);
                    this.DbInstance.AddInParameter(dc, "NeedChangeInterunitManager", DbType.Boolean, NeedChangeInterunitManager);
                    this.DbInstance.ExecuteNonQuery(dc);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询某个员工的最大启用数
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public int SelectEmployeeMaxUse(string employeeTypeID, string styleTypeID)
        {
            try
            {
                // Two-level lookup. A limit attached to this employee through a max-use setting of
                // the style wins. Only when no such attachment exists does the style-wide MaxUse
                // from the pool settings apply. The exists test and the select repeat the same
                // join, so the first branch always returns a row.
                string strSql = @"
                    if exists(select top 1 a.MaxUse from T_ZalvoLioPliugin_PublicPool_MaxUseSetting a inner join T_ZalvoLioPliugin_PublicPool_MaxUseEmployee b on b.SettingID=a.ID and b.EmployeeTypeID=@EmployeeTypeID where a.StyleTypeID=@StyleTypeID)
                        select top 1 a.MaxUse from T_ZalvoLioPliugin_PublicPool_MaxUseSetting a inner join T_ZalvoLioPliugin_PublicPool_MaxUseEmployee b on b.SettingID=a.ID and b.EmployeeTypeID=@EmployeeTypeID where a.StyleTypeID=@StyleTypeID
                    else
                        select MaxUse from T_ZalvoLioPliugin_PublicPool_Setting where StyleTypeId=@StyleTypeID
                ";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "EmployeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, styleTypeID);

                    // Only the first returned row is read, whichever query produced it.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dc).Tables[0];

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        object maxUse = dt.Rows[0]["MaxUse"];

                        // A NULL MaxUse is read as 0; anything else goes through Convert.ToInt32,
                        // so a stored 5 returns 5 and a personal limit of 3 overrides a style
                        // limit of 10.
                        return maxUse == DBNull.Value ? 0 : Convert.ToInt32(maxUse);
                    }

                    // -1 is reached only when the fallback query found no settings row for the
                    // style and the employee has no personal limit under it. This keeps it apart
                    // from a row whose MaxUse is NULL, which returns 0.
                    return -1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询某样式的父级样式
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public string SelectStyleParent(string styleTypeID)
        {
            try
            {
                // Reads a single column of the style row; the shape of the style tree beyond this
                // ParentID is handled by callers.
                string strSql = @"SELECT ParentID FROM  dbo.CRM_InterunitStyle WHERE TypeID=@TypeID";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "TypeID", DbType.String, styleTypeID);

                    // ExecuteScalar yields null when no style has this ID, so ToString throws and
                    // surfaces as ProgramException. A NULL ParentID comes back as DBNull, whose
                    // ToString is the empty string.
                    return this.DbInstance.ExecuteScalar(dc).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 有权限的客户池列表
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectStyleList(string employeeTypeID, string styleTypeID)
        {
            try
            {

                // The list is computed entirely by the procedure from the employee ID, and rows
                // come back in whatever order it produces.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_SelectRightStyle"))
                {
                    this.DbInstance.AddInParameter(dc, "employeeTypeID", DbType.String, employeeTypeID);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所有权限列表
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <param name="isManager">是否管理权限</param>
        /// <returns></returns>
        public DataTable SelectSettingList(string employeeTypeId, bool isManager)
        {
            try
            {

                // An employee reaches a style through three kinds of Manager rows. RangeType 0
                // names the employee directly. RangeType 1 matches a.UserTypeId to DutyTypeID in
                // CRM_DutyCoEmployee for rows listing the employee as CoEmployeeTypeID. RangeType
                // 2 matches any of the employee's three department columns. UNION ALL can list a
                // style more than once, but the IN test collapses repeats, so each settings row
                // appears at most once.
                string strSql = @"
                        SELECT * from T_ZalvoLioPliugin_PublicPool_Setting where StyleTypeId in(
		                    SELECT 
			                    a.StyleTypeID
		                    FROM T_ZalvoLioPliugin_PublicPool_Manager a
		                    INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.UserTypeId
		                    WHERE a.RangeType=0 and isManager=@isManager and a.UserTypeId=@EmployeeTypeID
		                    UNION all
		                    SELECT
			                    a.StyleTypeID
		                    FROM T_ZalvoLioPliugin_PublicPool_Manager a
		                    INNER JOIN CRM_DutyCoEmployee b ON b.DutyTypeID=a.UserTypeId
		                    INNER JOIN dbo.CRM_Employee c ON c.TypeID=b.CoEmployeeTypeID
		                    WHERE a.RangeType=1 and isManager=@isManager and c.TypeID=@EmployeeTypeID
		                    UNION all
		                    SELECT
			                    a.StyleTypeID
		                    FROM T_ZalvoLioPliugin_PublicPool_Manager a
		                    INNER JOIN dbo.CRM_Employee b ON b.Department=a.UserTypeId OR b.Department2=a.UserTypeId OR b.Department3=a.UserTypeId
		                    WHERE a.RangeType=2 and isManager=@isManager and b.TypeID=@EmployeeTypeID
	                    )";
				

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "EmployeeTypeID", DbType.String, employeeTypeId);
                    // The same isManager value filters all three branches, so one result never
                    // mixes manager and non-manager grants.
                    this.DbInstance.AddInParameter(dc, "isManager", DbType.Boolean, isManager);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除某员工启用数量的设置
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteMaxUseSetting(params int[] ids)
        {
            try
            {
                // Each ID removes the setting row and then its employee rows in one batch. An ID
                // that matches nothing deletes nothing and raises no error.
                string strSql = @"
                    delete from T_ZalvoLioPliugin_PublicPool_MaxUseSetting where ID=@ID;
                    delete from T_ZalvoLioPliugin_PublicPool_MaxUseEmployee where SettingID=@ID;
                ";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // Created once with a placeholder of 0 and reassigned for each ID. An empty
                    // ids array prepares the command but never executes it.
                    this.DbInstance.AddInParameter(dc, "ID", DbType.Int32, 0);

                    // IDs run one after another. For example, ids 3 and 7 cause two executions,
                    // and a failure on 7 leaves setting 3 already deleted.
                    foreach (var id in ids)
                    {
                        this.DbInstance.SetParameterValue(dc, "ID", id);
                        this.DbInstance.ExecuteNonQuery(dc);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改权限启用策略的设置
        /// </summary>
        /// <param name="info"></param>
        /// <param name="employeeXML"></param>
        public void UpdateMaxUseSetting(MaxUseInfo info, string employeeXML)
        {
            try
            {
                // Targets the setting by info.ID and sends the new MaxUse. The attached employees
                // travel as one XML string, so its element layout must match what this procedure
                // reads.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_UpdateMaxUseSetting"))
                {
                    this.DbInstance.AddInParameter(dc, "ID", DbType.Int32, info.ID);
                    this.DbInstance.AddInParameter(dc, "MaxUse", DbType.Int32, info.MaxUse);
                    this.DbInstance.AddInParameter(dc, "EmployeeXML", DbType.String, employeeXML);

                    this.DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 插入权限启用策略的设置
        /// </summary>
        /// <param name="info"></param>
        public void InsertMaxUseSetting(MaxUseInfo info, string employeeXML)
        {
            try
            {
                // Unlike the update, the insert sends the style and no ID, so any ID already on
                // the model plays no part here. The employee XML follows the same layout as for
                // the update.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_InsertMaxUseSetting"))
                {
                    this.DbInstance.AddInParameter(dc, "MaxUse", DbType.Int32, info.MaxUse);
                    this.DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, info.StyleTypeID);
                    this.DbInstance.AddInParameter(dc, "EmployeeXML", DbType.String, employeeXML);

                    this.DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询源节点中设置过员工的，这类员工不再显示
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public DataTable SelectMaxUseEmployee(string styleTypeID)
        {
            try
            {
                // Lists every employee attached to any max-use setting of the style. An employee
                // attached under two settings of the same style appears twice.
                string strSql = @"select b.EmployeeTypeID from T_ZalvoLioPliugin_PublicPool_MaxUseSetting a inner join T_ZalvoLioPliugin_PublicPool_MaxUseEmployee b on b.SettingID=a.ID where a.StyleTypeID=@StyleTypeID ";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, styleTypeID);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据权限ID查询权限下设置的员工
        /// </summary>
        /// <param name="settingID"></param>
        /// <returns></returns>
        public DataTable SelectMaxUseEmployee(int settingID)
        {
            try
            {
                // The inner join drops attachments whose employee ID has no CRM_Employee row. The
                // columns come back as ID (the attachment row's key), TypeID (the employee) and
                // Name.
                string strSql = @"select a.ID,a.EmployeeTypeID as TypeID,b.Name from T_ZalvoLioPliugin_PublicPool_MaxUseEmployee a inner join dbo.CRM_Employee b on b.TypeID=a.EmployeeTypeID where SettingID=@SettingID";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "SettingID", DbType.Int32, settingID);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询某一权限的启用设置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataRow SelectMaxUseSetting(int id)
        {
            try
            {
                string strSql = @"select * from T_ZalvoLioPliugin_PublicPool_MaxUseSetting where ID=@ID";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "ID", DbType.Int32, id);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dc).Tables[0];

                    // Returns null instead of throwing when the ID is unknown, so callers must
                    // null-check before reading columns.
                    if (dt != null && dt.Rows.Count > 0)
                        return dt.Rows[0];
                    else
                        return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询某一权限的启用设置
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public DataTable SelectMaxUseSetting(string styleTypeID)
        {
            try
            {
                // A style can hold several max-use settings, so all of them are returned. The
                // table is empty when the style has none.
                string strSql = @"select * from T_ZalvoLioPliugin_PublicPool_MaxUseSetting where StyleTypeID=@StyleTypeID";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, styleTypeID);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询某一权限的公共池设置
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public DataRow SelectPublicSetting(string styleTypeID)
        {
            try
            {
                // The inner join adds the style's Name as StyleName. A setting whose style is
                // absent from CRM_InterunitStyle is therefore not found and yields null, the same
                // as an unknown style.
                string strSql = @"select a.*,b.Name as StyleName from T_ZalvoLioPliugin_PublicPool_Setting a inner join CRM_InterunitStyle b on b.TypeID=a.StyleTypeId where StyleTypeId=@StyleTypeId";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "StyleTypeId", DbType.String, styleTypeID);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dc).Tables[0];

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return dt.Rows[0];
                    }
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除调配的客户
        /// </summary>
        /// <param name="creatorTypeID"></param>
        /// <param name="interunitTypeID"></param>
        public void DeleteAllocationInterunit(string creatorTypeID, string interunitTypeID)
        {
            try
            {
                // The EXISTS test is not filtered by style: one settings row anywhere with
                // IsAllocationComplete or IsAllocationDeal equal to 1 is enough. isnull maps NULL
                // to -1, so unset flags count as off. When the test passes, the recycle-bin
                // procedure runs for this customer and employee; otherwise the batch does nothing.
                string sql = @"

                    if EXISTS(select 1 from T_ZalvoLioPliugin_PublicPool_Setting where isnull(IsAllocationComplete,-1)=1 or isnull(IsAllocationDeal,-1)=1 )
                    begin
                        exec P_ZalvoLioPliugin_UpdateRecyclebinStatus @InterunitTypeID,@EmployeeTypeID
                    end
                ";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The employee value binds to @EmployeeTypeID, which the exec line passes as
                    // the procedure's second argument by position, after the customer.
                    this.DbInstance.AddInParameter(dc, "@EmployeeTypeID", DbType.String, creatorTypeID);    
                    this.DbInstance.AddInParameter(dc, "@InterunitTypeID", DbType.String, interunitTypeID);                    

                    this.DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取员工调配客户的数量
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public int SelectAllocationInterunit(string employeeTypeID)
        {
            try
            {
                // count(0) without grouping always returns exactly one row, so ExecuteScalar
                // yields a boxed int, 0 when the employee has no allocations.
                string sql = "select count(0) from T_ZalvoLioPliugin_PublicPool_AllocationInterunit where EmployeeTypeID=@EmployeeTypeID";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dc, "@EmployeeTypeID", DbType.String, employeeTypeID);

                    object result = this.DbInstance.ExecuteScalar(dc);

                    if (result == null) return 0;
                    // The direct unboxing cast relies on count returning int; a wider type such as
                    // bigint would make the cast throw.
                    return (int)result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除将权限下的用户
        /// </summary>
        /// <param name="styleTypeID"></param>
        public void DeletePoolUser(string styleTypeID)
        {
            try
            {
                // Removes every Manager row of the style, manager and non-manager alike.
                // SetEmployee only inserts, so calling this first is how a style's user set gets
                // replaced instead of appended to.
                string sql = @"delete from T_ZalvoLioPliugin_PublicPool_Manager where StyleTypeID=@StyleTypeID";

                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, styleTypeID);

                    this.DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 修改公共池设置
        /// </summary>
        /// <param name="model"></param>
        public void Update(PublicSetting model)
        {
            try
            {

                // Every field of the model is sent on each call, including each Chk flag beside
                // its day count. A partly filled model therefore still sends its unset fields with
                // whatever values they currently hold.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_UpdateSetting"))
                {

                    this.DbInstance.AddInParameter(dc, "@StyleTypeId", DbType.String, model.StyleTypeId);
                    this.DbInstance.AddInParameter(dc, "@ViewObjectRights", DbType.Int32, model.ViewObjectRights);
                    this.DbInstance.AddInParameter(dc, "@IsOnlyOne", DbType.Boolean, model.IsOnlyOne);
                    this.DbInstance.AddInParameter(dc, "@NoSaleTaskDays", DbType.Int32, model.NoSaleTaskDays);
                    this.DbInstance.AddInParameter(dc, "@NoSaleTaskStatusChange", DbType.Int32, model.NoSaleTaskStatusChange);
                    this.DbInstance.AddInParameter(dc, "@NoSaleTaskEndDays", DbType.Int32, model.NoSaleTaskEndDays);
                    this.DbInstance.AddInParameter(dc, "@NoSaleRecordDays", DbType.Int32, model.NoSaleRecordDays);
                    this.DbInstance.AddInParameter(dc, "@ChkNoSaleTaskDays", DbType.Boolean, model.ChkNoSaleTaskDays);
                    this.DbInstance.AddInParameter(dc, "@ChkNoSaleTaskStatusChange", DbType.Boolean, model.ChkNoSaleTaskStatusChange);
                    this.DbInstance.AddInParameter(dc, "@ChkNoSaleTaskEndDays", DbType.Boolean, model.ChkNoSaleTaskEndDays);
                    this.DbInstance.AddInParameter(dc, "@ChkNoSaleRecordDays", DbType.Boolean, model.ChkNoSaleRecordDays);
                    this.DbInstance.AddInParameter(dc, "@ChkNoScheduleDays", DbType.Boolean, model.ChkNoScheduleDays);
                    this.DbInstance.AddInParameter(dc, "@NoScheduleDays", DbType.Int32, model.NoScheduleDays);
                    this.DbInstance.AddInParameter(dc, "@IsAllocationDeal", DbType.Boolean, model.IsAllocationDeal);
                    this.DbInstance.AddInParameter(dc, "@IsAllocationComplete", DbType.Boolean, model.IsAllocationComplete);
                    this.DbInstance.AddInParameter(dc, "@CheckAllocationDate", DbType.Boolean, model.CheckAllocationDate);
                    this.DbInstance.AddInParameter(dc, "@AllocationDate", DbType.DateTime, model.AllocationDate);
                    this.DbInstance.AddInParameter(dc, "@MaxUse", DbType.Int32, model.MaxUse);
                    this.DbInstance.AddInParameter(dc, "@ProtectDays", DbType.Int32, model.ProtectDays);
                    this.DbInstance.AddInParameter(dc, "@IsReceiveInterunit", DbType.Boolean, model.IsReceiveInterunit);
                    this.DbInstance.AddInParameter(dc, "@IsChangeInterunitManager", DbType.Boolean, model.IsChangeInterunitManager);

                    this.DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置公共池负责人
        /// </summary>
        /// <param name="userList"></param>
        /// <param name="styleTypeID"></param>
        public void SetEmployee(List<UserInfo> userList, string styleTypeID)
        {
            try
            {
                // A null or empty list returns without touching the database.
                if (userList != null && userList.Count > 0)
                {
                    string strSql = @"
                    insert into T_ZalvoLioPliugin_PublicPool_Manager(UserTypeId,StyleTypeID,IsManager)values(@UserTypeId,@StyleTypeID,@IsManager);
                ";

                    using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                    {
                        // UserTypeId and IsManager start as placeholders and are reset for each
                        // user; the style stays fixed for the whole call.
                        this.DbInstance.AddInParameter(dc, "UserTypeId", DbType.String, String.Empty);
                        this.DbInstance.AddInParameter(dc, "IsManager", DbType.Boolean, true);
                        this.DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, styleTypeID);

                        // One insert per user. For example, user A as manager and user B as
                        // non-manager produce two rows for the style with IsManager 1 and 0.
                        // Nothing here checks for rows that already exist.
                        foreach (var user in userList)
                        {
                            this.DbInstance.SetParameterValue(dc, "UserTypeId", user.TypeID);
                            this.DbInstance.SetParameterValue(dc, "IsManager", user.IsManager);
                            this.DbInstance.ExecuteNonQuery(dc);
                        }
                    }
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询负责人
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <param name="isManager"></param>
        /// <returns></returns>
        public DataTable SelectUsers(string styleTypeID, bool isManager)
        {
            try
            {
                // The inner join drops Manager rows whose user ID has no employee row. The user ID
                // comes back under the column name TypeID, next to the employee's Name.
                string strSql = @"
                        	SELECT 
			                    a.UserTypeId AS TypeID,
			                    b.Name
		                    FROM T_ZalvoLioPliugin_PublicPool_Manager a
		                    INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.UserTypeId
		                    WHERE StyleTypeID=@StyleTypeID and IsManager=@IsManager";



                using (DbCommand dc = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, styleTypeID);
                    this.DbInstance.AddInParameter(dc, "IsManager", DbType.Boolean, isManager);

                    return this.DbInstance.ExecuteDataSet(dc).Tables[0];
                }


            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询日志列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectLogList(LogFilter filter)
        {
            try
            {
                // Filtering and paging happen inside the procedure. The requested page comes back
                // as the first table, and the number of all matching rows comes back through the
                // @totalCount output.
                using (DbCommand dc = DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_SelectLogList"))
                {
                    // The cast to int? keeps a missing operation type as null instead of forcing
                    // it into a number.
                    DbInstance.AddInParameter(dc, "@OperationType", DbType.Int32
                        , (int?)filter.OperationType);
                    DbInstance.AddInParameter(dc, "@StartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dc, "@EndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dc, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    DbInstance.AddInParameter(dc, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dc, "@PageIndex", DbType.Int32, filter.PageIndex);

                    // Size 4 is the byte width of the 32-bit value the output carries.
                    DbInstance.AddOutParameter(dc, "@totalCount", DbType.Int32, 4);

                    DataTable data= DbInstance.ExecuteDataSet(dc).Tables[0];
                    // The output is readable only after execution. It is stored on the caller's
                    // filter, so the object passed in is modified. The direct cast expects the
                    // procedure to have assigned the count.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(dc, "@totalCount");
                    return data;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询公共池列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectInterunitList(InterunitSearchFilter filter, InterunitRangeType? interunitRange, string styleTypeID, string currentUser, int? noSchedule, int? noChange, string LastBackEmployee, string InterunitManager, DateTime? LastBackStartDate, DateTime? LastBackEndDate)
        {


            try
            {
                string sqlCmdText = "P_ZalvoLioPliugin_PublicPool_SelectInterunitList";
                // Sends the caller's search filter plus pool-specific criteria. The keywords are
                // passed through ReplaceSqlInjectChar, and a blank value becomes an empty string.
                using (DbCommand dc = DbInstance.GetStoredProcCommand(sqlCmdText))
                {
                    // 单位名称，首字符检索
                    DbInstance.AddInParameter(dc, "@chvKeywords", DbType.String, String.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(dc, "@chvTemplet", DbType.String, filter.TempletId);
                    DbInstance.AddInParameter(dc, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(dc, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(dc, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(dc, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);
                    DbInstance.AddInParameter(dc, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dc, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dc, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dc, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(dc, "@Region1", DbType.Int32, filter.Region1);
                    DbInstance.AddInParameter(dc, "@Region2", DbType.Int32, filter.Region2);
                    DbInstance.AddInParameter(dc, "@Region3", DbType.Int32, filter.Region3);
                    DbInstance.AddInParameter(dc, "@Region4", DbType.Int32, filter.Region4);
                    DbInstance.AddInParameter(dc, "@intClass", DbType.String, filter.KeywordsColumnName);
                    // IsAudit is always 1 and chvDelFlag always "0"; only the filter fields and
                    // the explicit arguments vary between calls.
                    DbInstance.AddInParameter(dc, "IsAudit", DbType.Int32, 1);
                    DbInstance.AddInParameter(dc, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dc, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dc, "@chvEmployeeTypeID", DbType.String, currentUser);
                    DbInstance.AddInParameter(dc, "@chvDelFlag", DbType.String, 0);
                    DbInstance.AddInParameter(dc, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dc, "@sortColumn", DbType.String, filter.SortColumn);
                    DbInstance.AddInParameter(dc, "@sortOrder", DbType.String, filter.SortOrder);
                    DbInstance.AddInParameter(dc, "noSchedule", DbType.Int32, noSchedule);
                    DbInstance.AddInParameter(dc, "noChange", DbType.Int32, noChange);
                    // The cast to int? keeps a missing range as null instead of turning it into 0.
                    DbInstance.AddInParameter(dc, "interunitRange", DbType.Int32, (int?)interunitRange);
                    DbInstance.AddInParameter(dc, "LastBackEmployee", DbType.String, LastBackEmployee);
                    DbInstance.AddInParameter(dc, "InterunitManager", DbType.String, InterunitManager);
                    DbInstance.AddInParameter(dc, "LastBackStartDate", DbType.DateTime, LastBackStartDate);
                    DbInstance.AddInParameter(dc, "LastBackEndDate", DbType.DateTime, LastBackEndDate);

                    DbInstance.AddOutParameter(dc, "totalCount", DbType.Int32, 4);
                    // The page of customers is the first result set. The output parameter is read
                    // only after this call returns.
                    DataTable data = DbInstance.ExecuteDataSet(dc).Tables[0];

                    // The total goes onto the filter so the caller can compute page counts after
                    // this method returns.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dc, "totalCount"));

                    return data;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断员工是否是管理员
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public bool EmployeeIsManager(string employeeTypeId, bool isManager)
        {
            try
            {

                // @has starts at 0 and becomes 1 when the employee has at least one Manager row
                // with the requested flag, on any style. The answer comes back through an output
                // parameter rather than a result set.
                string strSql = @"
		                    set @has=0
                            if exists(select 1 FROM T_ZalvoLioPliugin_PublicPool_Manager a WHERE a.UserTypeId=@EmployeeTypeID and IsManager=@IsManager)
                                set @has=1 
                            ";

                using (DbCommand dc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dc, "EmployeeTypeID", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(dc, "IsManager", DbType.Boolean, isManager);
                    DbInstance.AddOutParameter(dc, "has", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dc);

                    // The batch assigns @has before anything else, so the value read here is
                    // always 0 or 1 and never DBNull.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dc, "has")) == 1;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断员工是否是管理员
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public bool EmployeeIsManager(string employeeTypeId, string styleTypeID, bool isManager)
        {
            // A Manager row for exactly this style decides on its own. If one exists, the result
            // is true only when its flag equals isManager, and rows for other styles are not
            // consulted.
            try
            {

                // Otherwise the nearest ancestor decides: rows whose StyleTypeID is a prefix of
                // @StyleTypeID are candidates, and the longest one wins. For example, asking about
                // 00010002 with rows for 0001 (manager) and 00 (not manager) picks 0001. The
                // longest length is measured over all prefix rows before the flag filter, so true
                // returns true and false returns false. When nothing matches, @tempisManager stays
                // null and @has stays 0.
                string strSql = @"

                            declare @tempisManager int
                            set @tempisManager=null

		                    set @has=0
		                    if exists(select 1 from T_ZalvoLioPliugin_PublicPool_Manager where StyleTypeID=@StyleTypeID and [UserTypeId]=@EmployeeTypeID)
			                    select @tempisManager=isManager from T_ZalvoLioPliugin_PublicPool_Manager where StyleTypeID=@StyleTypeID and [UserTypeId]=@EmployeeTypeID and isManager=@IsManager
		                    else
			                    if exists(select 1
				                    from				
				                    (
					                    select StyleTypeID
					                    from T_ZalvoLioPliugin_PublicPool_Manager 		
					                    where left(@StyleTypeID,len(StyleTypeID))=StyleTypeID and [UserTypeId]=@EmployeeTypeId
				                    ) a
				                    where len(a.StyleTypeID)=(
					                    select max(len(b.StyleTypeID)) from
					                    (
						                    select StyleTypeID
						                    from T_ZalvoLioPliugin_PublicPool_Manager
					                        where left(@StyleTypeID,len(StyleTypeID))=StyleTypeID and [UserTypeId]=@EmployeeTypeId
										
					                    ) b 
				                    )
			                    ) 
			                    select @tempisManager=a.isManager
				                    from				
				                    (
					                    select StyleTypeID,isManager
					                    from T_ZalvoLioPliugin_PublicPool_Manager 		
					                    where left(@StyleTypeID,len(StyleTypeID))=StyleTypeID and [UserTypeId]=@EmployeeTypeId and isManager=@IsManager
				                    ) a
				                    where len(a.StyleTypeID)=(
					                    select max(len(b.StyleTypeID)) from
					                    (
						                    select StyleTypeID
						                    from T_ZalvoLioPliugin_PublicPool_Manager
					                        where left(@StyleTypeID,len(StyleTypeID))=StyleTypeID and [UserTypeId]=@EmployeeTypeId
										
					                    ) b 
				                    )

                            if @tempisManager is not null
                            begin
                                if @IsManager=1 and @tempisManager=1
                                    set @has=1
                                if @IsManager=0 and @tempisManager=0
                                    set @has=1
                            end
                            ";

                using (DbCommand dc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dc, "EmployeeTypeID", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(dc, "StyleTypeID", DbType.String, styleTypeID);
                    DbInstance.AddInParameter(dc, "IsManager", DbType.Boolean, isManager);

                    DbInstance.AddOutParameter(dc, "has", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dc);

                    // As in the other overload, @has is always assigned, so the conversion never
                    // meets DBNull.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dc, "has")) == 1;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 更新客户状态为调入公共池
        /// </summary>
        /// <param name="typeIDs"></param>
        public void UpdateRecyclebinStatus(string currentUserID, params string[] typeIDs)
        {
            try
            {

                // The customer parameter starts empty and is overwritten for each ID, while the
                // handler stays fixed. A null array throws in the foreach, and an empty one runs
                // nothing.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_UpdateRecyclebinStatus"))
                {
                    this.DbInstance.AddInParameter(dc, "interunitTypeId", DbType.String, String.Empty);
                    this.DbInstance.AddInParameter(dc, "HandlerTypeId", DbType.String, currentUserID);

                    // Each ID is a separate procedure call, so the loop stops at the first failing
                    // ID with the earlier IDs already processed.
                    foreach (string id in typeIDs)
                    {
                        this.DbInstance.SetParameterValue(dc, "interunitTypeId", id);
                        this.DbInstance.ExecuteNonQuery(dc);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 调出客户池
        /// </summary>
        /// <param name="currentUserID"></param>
        /// <param name="typeIDs"></param>
        public void PoolOut(string currentUserID, params string[] typeIDs)
        {
            try
            {

                // Same per-ID loop as UpdateRecyclebinStatus, with the same handler binding and
                // failure behaviour; only the procedure called differs.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PoolOut"))
                {

                    this.DbInstance.AddInParameter(dc, "interunitTypeId", DbType.String, String.Empty);
                    this.DbInstance.AddInParameter(dc, "HandlerTypeId", DbType.String, currentUserID);

                    foreach (string id in typeIDs)
                    {
                        this.DbInstance.SetParameterValue(dc, "interunitTypeId", id);
                        this.DbInstance.ExecuteNonQuery(dc);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从公共池调入客户   
        /// </summary>
        /// <param name="currentUserID"></param>
        /// <param name="typeIDs"></param>
        public void BackCustomer(string currentUserID, params string[] typeIDs)
        {
            try
            {
                // Third method of the same shape: one call per customer ID with a fixed handler,
                // stopping at the first failure.
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_BackCustomer"))
                {
                    this.DbInstance.AddInParameter(dc, "interunitTypeId", DbType.String, String.Empty);
                    this.DbInstance.AddInParameter(dc, "HandlerTypeId", DbType.String, currentUserID);

                    foreach (string id in typeIDs)
                    {
                        this.DbInstance.SetParameterValue(dc, "interunitTypeId", id);
                        this.DbInstance.ExecuteNonQuery(dc);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询员工列表
        /// </summary>
        /// <param name="filter">搜索条件</param>
        /// <returns>包含员工列表的数据表</returns>
        public DataTable SelectEmployeeList(EmployeeSearchFilter2 filter, string styleTypeID,EmployeeUseType? employeeUseType)
        {
            try
            {
                // Keywords are left-trimmed and passed through ReplaceSqlInjectChar. The filter
                // object itself is changed, so the caller sees the rewritten keywords afterwards.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.TrimStart().ReplaceSqlInjectChar();
                }

                // Comma-separated ExcludeIds are split with empty entries dropped, then the admin
                // and the current user are added unless the filter asks to include them. For
                // example, "a,,b,a" with IncludeAdmin false and Includeself true becomes a, b, a
                // and the admin ID. Distinct then joins them as a, b and the admin ID.
                List<string> excludeIds = string.IsNullOrWhiteSpace(filter.ExcludeIds) ?
                    new List<string>() :
                    filter.ExcludeIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                if (!filter.IncludeAdmin)
                {
                    excludeIds.Add(ConstDefined.AdminTypeID);
                }
                if (!filter.Includeself)
                {
                    excludeIds.Add(filter.CurrentUserID);
                }

                if (excludeIds.Count > 0)
                {
                    filter.ExcludeIds = string.Join(",", excludeIds.Distinct());
                }
                else {
                    // An empty exclusion list is sent as null rather than as an empty string, and
                    // that null is also left on the filter.
                    filter.ExcludeIds = null;
                }

                if (string.IsNullOrWhiteSpace(filter.DepartmentID))
                {
                    // A blank DepartmentID is replaced by the literal "001" and stored back on the
                    // filter before it is sent.
                    filter.DepartmentID = "001";
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_ZalvoLioPliugin_PublicPool_SelectEmployeeList"))
                {
                    DbInstance.AddInParameter(cmd, "Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "DepartmentID", DbType.String, filter.DepartmentID);
                    DbInstance.AddInParameter(cmd, "CurrentUserTypeId", DbType.String, filter.CurrentUserID);
                    DbInstance.AddInParameter(cmd, "EmployeeClassID", DbType.Int32, filter.EmployeeClassID);
                    // A group type that has a value is sent as its ToString text; a missing one is
                    // sent as an empty string.
                    DbInstance.AddInParameter(cmd, "CommonPersonalGroupType", DbType.String,
                        filter.CommonPersonalGroupType.HasValue ? filter.CommonPersonalGroupType.ToString() : "");
                    DbInstance.AddInParameter(cmd, "CommonPersonalGroupID", DbType.Int32, filter.CommonPersonalGroupID);
                    DbInstance.AddInParameter(cmd, "OnlyOperator", DbType.Boolean, filter.OnlyOperator);
                    DbInstance.AddInParameter(cmd, "OnlyActive", DbType.Boolean, filter.OnlyActive);
                    DbInstance.AddInParameter(cmd, "ExcludeIds", DbType.String, filter.ExcludeIds);
                    DbInstance.AddInParameter(cmd, "SortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "StyleTypeID", DbType.String, styleTypeID);
                    // employeeUseType must have a value. Casting a null EmployeeUseType? to int
                    // throws InvalidOperationException, which the general catch turns into
                    // ProgramException.
                    DbInstance.AddInParameter(cmd, "EmployeeUseType", DbType.Int32, (int)employeeUseType);

                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 0);

                    DataTable dtRet = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The total number of matching employees comes back through the TotalCount
                    // output and is stored on the filter for the caller's paging.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

                    return dtRet;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
