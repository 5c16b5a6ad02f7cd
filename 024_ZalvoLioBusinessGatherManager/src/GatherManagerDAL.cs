/*
 * Stores, edits, deletes and queries payment receipt rows in CRM_Gather. Each row is tied through
 * CoSaleRegisterTypeID and GatherType to either a sales register or a contract. Insert and Update
 * call stored procedures and send fixed starting values for the audit, sign and check states. The
 * four paged list methods map one filter object onto parameters for different procedures.
 * UpdateSaleRegisterMoney credits the linked record's paid amount when a receipt is approved, and
 * Delete applies the opposite adjustment for a signed receipt before removing it. Every method
 * handles errors the same way: custom exceptions pass through, and anything else is logged and
 * rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.GatherManager
{
    /// <summary>
    /// 收款管理
    /// </summary>
    public class GatherManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 添加收款
        /// </summary>
        public void Insert(GatherInfo model)
        {
            // Errors are split three ways. CrmCustomException is rethrown untouched so callers see
            // it as is. DbException and any other exception are logged with a different resource
            // message and then wrapped in ProgramException, which carries only the message text,
            // so the full stack trace survives only in the log. The specific catch clauses must
            // stay before the general one.
            try
            {
                // Create the DbCommand
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GatherAdd"))
                {
                    // Add input parameter
                    DbInstance.AddInParameter(dbCommand, "CoSaleRegisterTypeID", DbType.String, model.CoSaleRegisterTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeId", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ngetMoney", DbType.Decimal, model.nGetMoney);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, model.Description);
                    // A new receipt always starts unaudited; only UpdateSaleRegisterMoney sets
                    // IsAudit to 1.
                    DbInstance.AddInParameter(dbCommand, "@IsAudit", DbType.Int32, 0);
                    // The enum is sent as its integer. The SQL in this class pairs stored value 0
                    // with CRM_ContractManage and 1 with CRM_SalesRegister.
                    DbInstance.AddInParameter(dbCommand, "@GatherType", DbType.Int32, (int)model.GatherType);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeID", DbType.String, model.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@LinkerTypeID", DbType.String, model.LinkerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@tel", DbType.String, model.Tel);
                    DbInstance.AddInParameter(dbCommand, "@HandlerTypeID", DbType.String, model.HandlerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeID", DbType.String, model.DepartmentTypeID);
                    // CheckType and SignType are read with .Value. If either is null, an
                    // InvalidOperationException is thrown before the procedure runs, and it
                    // reaches the caller as a ProgramException.
                    DbInstance.AddInParameter(dbCommand, "@CheckType", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    DbInstance.AddInParameter(dbCommand, "@SignType", DbType.String, SignMethodTypeDBMap.ToDBString(model.SignType.Value));
                    // The sign state is fixed to SignBefore whatever the model holds.
                    DbInstance.AddInParameter(dbCommand, "@SignState", DbType.String, SignStateTypeDBMap.ToDBString(SignStateType.SignBefore));
                    // Unlike the sign state, the caller may preset the check state. When
                    // CheckState is null, CheckBefore is sent instead.
                    DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.String, model.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(model.CheckState.Value) : CheckStateTypeDBMap.ToDBString(CheckStateType.CheckBefore));
                    DbInstance.AddInParameter(dbCommand, "@DealDate", DbType.DateTime, model.DealDate);
                    // A null flag is sent as false.
                    DbInstance.AddInParameter(dbCommand, "@flag", DbType.Int32, model.flag ?? false);//判断是否是收款系数
                    // The procedure writes the new row's ID into this 4-byte output parameter,
                    // which is read back after execution.
                    DbInstance.AddOutParameter(dbCommand, "@GatherID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The generated ID is written back into the caller's model, so the same object
                    // can be used for follow-up calls such as attaching co-employees. If the
                    // output comes back as DBNull, ToString gives an empty string, int.Parse
                    // throws FormatException, and the caller gets a ProgramException.
                    model.ID = int.Parse(DbInstance.GetParameterValue(dbCommand, "@GatherID").ToString());
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                // The log entry holds the localized data-access message followed by the full
                // exception text, on separate lines.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改收款信息
        /// </summary>
        public int Update(GatherInfo model)
        {
            // Uses the same error handling as Insert.
            try
            {
                // Create the DbCommand
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GatherEdit"))
                {
                    // Add input parameter
                    DbInstance.AddInParameter(dbCommand, "CoSaleRegisterTypeID", DbType.String, model.CoSaleRegisterTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeId", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ngetMoney", DbType.Decimal, model.nGetMoney);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, model.Description);
                    DbInstance.AddInParameter(dbCommand, "@IsAudit", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@GatherType", DbType.Int32, (int)model.GatherType);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeID", DbType.String, model.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@LinkerTypeID", DbType.String, model.LinkerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@tel", DbType.String, model.Tel);
                    DbInstance.AddInParameter(dbCommand, "@HandlerTypeID", DbType.String, model.HandlerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeID", DbType.String, model.DepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CheckType", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    DbInstance.AddInParameter(dbCommand, "@SignType", DbType.String, SignMethodTypeDBMap.ToDBString(model.SignType.Value));
                    // An edit always sends SignBefore and CheckBefore, ignoring the model's
                    // CheckState. This differs from Insert, which keeps a preset CheckState.
                    DbInstance.AddInParameter(dbCommand, "@SignState", DbType.String, SignStateTypeDBMap.ToDBString(SignStateType.SignBefore));
                    DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.CheckBefore));
                    DbInstance.AddInParameter(dbCommand, "@DealDate", DbType.DateTime, model.DealDate);
                    // The row to change is picked by ID, so the model must carry the ID that
                    // Insert filled in.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, model.ID);
                    // This parameter has ReturnValue direction, so it receives the procedure's
                    // RETURN code, not a column or output value. That integer is passed straight
                    // back to the caller.
                    DbInstance.AddParameter(dbCommand, "@Error", System.Data.DbType.Int32, System.Data.ParameterDirection.ReturnValue, String.Empty, System.Data.DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    //在实际中可能会有出现错误的情况
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));                
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR,ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除收款
        /// </summary>
        public void Delete(int ID)
        {
            // The whole removal runs as one SQL batch on one command.
            try
            {
                // The batch first reads the receipt's link name and owner TypeID. This read must
                // come before the DELETE statements, because they remove the row it reads from.
                // GatherType 0 gives 'GatherContract' and any other value gives
                // 'GatherSalesRegiter'. If the receipt is Signed, its nGetMoney (0 when NULL) is
                // taken back from the owner. For example, with nGetMoney 500, PayMoney 2000 and
                // ArMoney 1000, the result is PayMoney 1500 and ArMoney 1500. The receipt, its
                // co-employee rows, and any CRM_CoObject links on either side are then deleted.
                string sql = @" DECLARE @obj VARCHAR(50),@objTypeId VARCHAR(30)
                                SELECT @obj =(CASE GatherType WHEN 0 THEN 'GatherContract' WHEN 1 THEN 'GatherSalesRegiter' ELSE 'GatherSalesRegiter' END),@objTypeId=CoSaleRegisterTypeID FROM CRM_Gather WHERE ID =@ID

                                IF EXISTS(SELECT 1 FROM dbo.CRM_Gather WHERE CheckState='Signed' AND ID=@ID)
                                BEGIN
                                    DECLARE @subMoney NUMERIC(18,4)
                                    SELECT @subMoney = ISNULL(nGetMoney,0) FROM dbo.CRM_Gather WHERE CheckState='Signed' AND ID=@ID
                                    
                                    if exists(SELECT 1 FROM dbo.CRM_Gather WHERE CheckState='Signed' AND ID=@ID and GatherType=1)
	                                    UPDATE CRM_SalesRegister SET PayMoney= isnull(payMoney,0)-@subMoney,ArMoney=ArMoney+@subMoney WHERE TypeID=@objTypeId
                                    else if exists(SELECT 1 FROM dbo.CRM_Gather WHERE CheckState='Signed' AND ID=@ID and GatherType=0)
	                                    Update CRM_ContractManage  set payMoney=isnull(payMoney,0)-@subMoney,armoney=armoney+@subMoney where TypeID=@objTypeId
                                END

                                DELETE FROM CRM_Gather WHERE ID =@ID
                                DELETE FROM CRM_GatherCoEmployee WHERE GatherTypeID=@ID

                                DELETE FROM CRM_CoObject WHERE ObjectA=@obj AND  ObjectATypeID=@ID
                                DELETE FROM CRM_CoObject WHERE ObjectB=@obj AND  ObjectBTypeID=@ID 
                               ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // One parameter serves every @ID reference in the batch. An ID with no row
                    // leaves the variables NULL, so nothing is adjusted and each DELETE removes
                    // nothing.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, ID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询一个收款信息
        /// </summary>
        public DataTable Select(int ID)
        {
            try
            {
                // Names are resolved with left joins, so a receipt whose creator, handler, unit,
                // linkman, modifier, replacement or department is missing still returns, with NULL
                // in those columns. The co subquery merges sales registers (sum, tagged 1) and
                // contracts (contractMoney, tagged 0). The join matches on both typeId and
                // gathertype, so a TypeID present in both tables cannot yield two rows.
                string sql = @"select a.*,a.coSaleRegisterTypeID as coTypeID,b.Name as CreatorName,c.Name as HandlerName,e.Name as InterunitName,f.Name as LinkerName ,g.name as DepartmentName,co.TotalMoney,m.Name as modifyName,rm.Name AS ReplacementName
                            from CRM_Gather  a 
                            left join  crm_employee b on a.CreatorTypeID = b.typeId
                            left join  crm_employee c on a.handlerTypeID = c.typeId
                            Left Join  Crm_Interunit e on a.InterunitTypeID = e.TypeID
                           left join  crm_employee m on a.modifytypeId = m.typeId
                            LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
                            Left join  crm_Linkman f on a.LinkerTypeId = f.TypeID
                            left join  (
                                       select typeId,[sum] as totalMoney ,1 as gathertype from CRM_SalesRegister 
	                                   union all
	                                   select typeId ,contractMoney as totalmoney,0 as gathertype from CRM_ContractManage
                               ) as co on (co.typeId =a.CoSaleRegisterTypeID and co.gathertype = a.gathertype)
                            Left join  crm_department g on a.DepartmentTypeID = g.typeId 
                            where a.ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {

                     DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, ID);
                     // Only the first result table is returned. It is empty when no receipt has
                     // this ID.
                     return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 按条件查询收款单列表
        /// </summary>
        /// <param name="search">查询条件含义</param>
        /// <param name="pageIndex">页编号</param>
        /// <param name="pageSize">每页多少行</param>
        /// <param name="returnAll">是否返回全部条目</param>
        /// <returns>收款列表</returns>
        public DataTable GetAllMyGatherList(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal = false)
        {
            // The four list methods differ only in the procedure they call. SelectMyList also
            // leaves out the creator filter.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GatherList"))
                {

                    DbInstance.AddInParameter(dbCommand, "@ChvKeywords", DbType.String, search.ChvKeywords);
                    DbInstance.AddInParameter(dbCommand, "@ChvInterunitTypeID", DbType.String, search.ChvInterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, search.ChvDepartment);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, search.ChvEmployeeTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, search.ChvSortField);
                    // pageIndex, pageSize, returnAll and isTotal are passed through unchanged.
                    // Paging and totals are computed inside the procedure.
                    DbInstance.AddInParameter(dbCommand, "@chvPageNo", DbType.Int32, pageIndex);
                    // An unset sign or check state filter is sent as an empty string, not as NULL.
                    DbInstance.AddInParameter(dbCommand, "@ChvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@ChvCheckStatus", DbType.String, search.ChvCheckState.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvCheckState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@isTotal", DbType.Boolean, isTotal);
                    DbInstance.AddInParameter(dbCommand, "@HandlerTypeID", DbType.String, search.HandlerTypeID);
                    // A null GatherType filter is sent as -1. Set values go through the same
                    // integer cast as in Insert.
                    DbInstance.AddInParameter(dbCommand, "@GatherType", DbType.Int32, search.GatherType != null ? (int)search.GatherType : -1);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeId", DbType.String, search.ChvCreatorTypeID);
                    // Only the first table of the result set is returned. Any further tables the
                    // procedure produces are dropped.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 按条件查询收款单列表
        /// </summary>
        /// <param name="search">查询条件含义</param>
        /// <param name="pageIndex">页编号</param>
        /// <param name="pageSize">每页多少行</param>
        /// <param name="returnAll">是否返回全部条目</param>
        /// <returns>收款列表</returns>
        public DataTable GetGatherListMineCheck(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal = false)
        {
            // Same parameter mapping as GetAllMyGatherList, sent to the check-list procedure.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GatherCheckList"))
                {

                    DbInstance.AddInParameter(dbCommand, "@ChvKeywords", DbType.String, search.ChvKeywords);
                    DbInstance.AddInParameter(dbCommand, "@ChvInterunitTypeID", DbType.String, search.ChvInterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, search.ChvDepartment);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, search.ChvEmployeeTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, search.ChvSortField);
                    DbInstance.AddInParameter(dbCommand, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@ChvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@ChvCheckStatus", DbType.String, search.ChvCheckState.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvCheckState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@isTotal", DbType.Boolean, isTotal);
                    DbInstance.AddInParameter(dbCommand, "@HandlerTypeID", DbType.String, search.HandlerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@GatherType", DbType.Int32, search.GatherType != null ? (int)search.GatherType : -1);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeId", DbType.String, search.ChvCreatorTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
             catch(CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 按条件查询收款单列表
        /// </summary>
        /// <param name="search">查询条件含义</param>
        /// <param name="pageIndex">页编号</param>
        /// <param name="pageSize">每页多少行</param>
        /// <param name="returnAll">是否返回全部条目</param>
        /// <returns>收款列表</returns>
        public DataTable GetGatherListMineSign(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll,bool isTotal = false)
        {
            try
            {
                // Same parameter mapping again, sent to the receive-list procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GatherReceiveList"))
                {

                    DbInstance.AddInParameter(dbCommand, "@ChvKeywords", DbType.String, search.ChvKeywords);
                    DbInstance.AddInParameter(dbCommand, "@ChvInterunitTypeID", DbType.String, search.ChvInterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, search.ChvDepartment);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, search.ChvEmployeeTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, search.ChvSortField);
                    DbInstance.AddInParameter(dbCommand, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@ChvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@ChvCheckStatus", DbType.String, search.ChvCheckState.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvCheckState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@isTotal", DbType.Boolean, isTotal);
                    DbInstance.AddInParameter(dbCommand, "@HandlerTypeID", DbType.String, search.HandlerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@GatherType", DbType.Int32, search.GatherType!=null ?(int)search.GatherType: -1);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeId", DbType.String, search.ChvCreatorTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得我的收款列表
        /// </summary>
        public DataTable SelectMyList(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll, bool isTotal = false)
        {
            // Same filter mapping, without @chvCreatorTypeId.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GatherMyList"))
                {

                    DbInstance.AddInParameter(dbCommand, "@ChvKeywords", DbType.String, search.ChvKeywords);
                    DbInstance.AddInParameter(dbCommand, "@ChvInterunitTypeID", DbType.String, search.ChvInterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, search.ChvDepartment);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, search.ChvEmployeeTypeID);

                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, search.ChvSortField);
                    DbInstance.AddInParameter(dbCommand, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@ChvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@ChvCheckStatus", DbType.String, search.ChvCheckState.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvCheckState.Value) : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "@isTotal", DbType.Boolean, isTotal);
                    DbInstance.AddInParameter(dbCommand, "@HandlerTypeID", DbType.String, search.HandlerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@GatherType", DbType.Int32, search.GatherType != null ? (int)search.GatherType : -1);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得当前最前面的签核人
        /// </summary>
        public DataTable SelectNextCheck(string TypeId)
        {
            // The query picks the lowest-ID signatory row for this receipt that has no opinion
            // yet. ISNULL(opinion,'Null')='Null' matches both a real NULL and the literal text
            // 'Null'. Ordering by ID makes signers come up in the order their rows were inserted.
            string sql = "SELECT TOP 1 * FROM [CRM_GatherCoEmployee] WHERE [GatherTypeID]=@TypeID and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, TypeId);
                    // An empty table means no signatory on this receipt is still waiting to give
                    // an opinion.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 签核完修改销售机会或合同的收款额和应收款
        /// </summary>
        public void UpdateSaleRegisterMoney(GatherType gatherType, int Id,string typeId, decimal money)
        {
            // For a sale, the receipt is marked audited and the sale is credited. The join takes
            // this receipt alone (b.ID=@ID); b.flag<>1 leaves it out when its flag is 1, and also
            // when its flag is NULL, because a comparison with NULL is not true.
            string sql = @"Update CRM_Gather set IsAudit=1 WHERE ID = @ID;
                              Update CRM_SalesRegister set payMoney=isnull(payMoney,0)+@money,armoney=armoney-@money   from CRM_SalesRegister  a INNER JOIN CRM_Gather b ON a.typeId=b.cosaleregistertypeId where TypeID=@TypeID and b.ID=@ID and b.flag<>1";
            // For a contract, the receipt is marked audited and the contract is credited instead.
            if (gatherType == GatherType.Contract)
            {
                // For a contract there is no join, so the flag on the receipt has no effect. A
                // NULL armoney starts from ContractMoney. For example, with ContractMoney 10000,
                // both amounts NULL and money 3000, the result is payMoney 3000 and armoney 7000.
                // Every gatherType other than Contract takes the sales-register text above.
                sql = @"Update CRM_Gather set IsAudit=1 WHERE ID = @ID;
                              Update CRM_ContractManage  set payMoney=isnull(payMoney,0)+@money,armoney=isnull(armoney,ContractMoney)-@money where TypeID=@TypeID";
            }
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // All three parameters are bound, and both texts use them all.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, Id);
                    // typeId must be the owner's TypeID, matching the receipt's
                    // CoSaleRegisterTypeID. Id selects the receipt that is marked audited.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@Money", DbType.Decimal, money);
                    // Both statements run in one batch. If the money update matches no row, the
                    // receipt is still marked audited.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exDB)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exDB));
                throw new ProgramException(exDB.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
