/*
 * Reads and writes the contract records of a CRM database, along with their payment-date
 * schedules, progress records, linked commodities, co-signers and custom-field settings. Every
 * public method opens one DbCommand through DbInstance, either as literal SQL or as a stored
 * procedure, runs it once and returns the first DataTable, a scalar or an error code. The only
 * call chain inside the class is the subordinate-contract search: SelectAllContractList calls
 * GetAdvancedConditionList, which loads field metadata through SelectAdvancedFieldList and builds
 * two SQL condition strings for the stored procedure. The class holds no state of its own, but
 * some methods write back into the filter or model objects they receive. Every method that has a
 * try block shares the same error policy: a CrmCustomException passes through unchanged, while any
 * other exception is logged and rethrown as a ProgramException that carries only the original
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System.Data.Common;
using ZalvoLio.Common.Resources;
using System.IO;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// Data-access class for contracts; it declares no fields, so each method is independent, and
    /// every database call goes through DbInstance.
    /// </summary>
    public class ContractManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Nothing needs to be set up, so the class is usable immediately after construction.
        /// </summary>
        public ContractManagerDAL() { }

        #region 更新合同是否完成
        /// <summary>
        /// 更新合同是否完成
        /// </summary>
        public void UpdateContraceState(string typeID)
        {
            // Marks every contract row with this TypeID as handled: IsOk becomes true and
            // HandleDate becomes today's date at midnight. If no row matches, the update affects
            // zero rows and no error is raised. As in every method of this class, a database
            // failure is logged and surfaces as a ProgramException.
            try
            {
                string sql = @"update CRM_CONTRACTMANAGE set IsOk=@IsOk,HandleDate=@HandleDate where TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@IsOk", DbType.Boolean, true);
                    // DateTime.Today carries no time of day, so two calls on the same day store
                    // the same HandleDate.
                    DbInstance.AddInParameter(cmd, "@HandleDate", DbType.DateTime, DateTime.Today);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region 更新合同回款金额
        /// <summary>
        /// 更新合同回款金额
        /// </summary>
        public void UpdateContractArMoney(string typeID, decimal money)
        {
            // Overwrites the arMoney column of the matching contract with the given amount. The
            // value is not added to the previous one, so callers must pass the full total.
            try
            {
                // The amount and the TypeID are passed as parameters rather than formatted into
                // the SQL text, so no escaping is needed here.
                string sql = @"update CRM_CONTRACTMANAGE set arMoney=@money where TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@money", DbType.Decimal, money);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region 获取合同类型名称和ID

        /// <summary> 
        /// 获取合同类型列表
        /// </summary>
        public DataTable GetContractType(int? id)
        {
            // Returns contract types as id, Name and SortOrder, sorted by SortOrder in ascending
            // order. Passing null returns every type, and passing an id returns at most that one
            // type.
            try
            {
                string SQLString = "";
                if (id != null)
                {
                    // The id is an int, so the concatenated text can only contain digits and a
                    // possible minus sign. For example, id 3 produces "...where id=3 ORDER BY
                    // SortOrder ASC".
                    SQLString = "SELECT id,Name,SortOrder FROM CRM_ContractClassfication1 where id=" + id.Value + " ORDER BY SortOrder ASC " ;
                }
                else
                {
                    SQLString = "SELECT id,Name,SortOrder FROM CRM_ContractClassfication1 ORDER BY SortOrder AsC";
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    // Only the first result table is returned. An unknown id gives an empty table
                    // rather than an error.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }

        }
        #endregion
        #region
        /// <summary>
        /// Reports whether any contract still refers to the given contract type, for example before
        /// that type is deleted. The query stops at five rows because only existence matters.
        /// </summary>
        public bool GetContractTypeIsUse(int typeId)
        {
            try
            {
                // typeId is an int, so string.Format can only insert numeric text into the query.
                string SQLString = string.Format("select top 5 ContractClassID from CRM_ContractManage where ContractClassID={0}",typeId);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                   // True as soon as at least one contract row uses the class id. A type that no
                   // contract uses returns false.
                   return DbInstance.ExecuteDataSet(cmd).Tables[0].Rows.Count > 0;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }

        }
        #endregion

        #region//获取我的合同列表
        /// <summary> 
        /// //获取我的合同列表
        /// </summary> 
        /// <param name="returnAll">0分页 1.全部 2.符合全部条件 ID如A.ID in (ID1,ID2) </param>
        public DataTable SelectMyContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            try
            {
                // Runs spCRM_ContractListMine with every filter field of searchFilter mapped to a
                // parameter of the procedure. pageIndex, pageSize, returnAll and isTotal are
                // passed through unchanged. According to the doc comment, returnAll chooses
                // between one page, all rows, and rows matching all conditions.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractListMine"))
                {
                    // A blank or whitespace keyword becomes an empty string. Any other keyword is
                    // run through ReplaceSqlInjectChar before it is sent to the procedure.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(searchFilter.Keywords) ? string.Empty : searchFilter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, searchFilter.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, searchFilter.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, searchFilter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, searchFilter.ContractStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, searchFilter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, searchFilter.ProductID);
                    DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Decimal, searchFilter.UpperContractMoney);
                    DbInstance.AddInParameter(cmd, "@dblLowerContractMoney", DbType.Decimal, searchFilter.LowerContractMoney);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, searchFilter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, searchFilter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, searchFilter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@dtUpperNullityDate", DbType.DateTime, searchFilter.UpperNullityDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerNullityDate", DbType.DateTime, searchFilter.LowerNullityDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, searchFilter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, searchFilter.SortField);
                    // The page number is sent in a parameter named @chvPageNo, but with
                    // DbType.Int32. The value is not converted or checked here.
                    DbInstance.AddInParameter(cmd, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID1", DbType.String, searchFilter.CreatorTypeID1);
                    // An unset CheckStatus is sent as an empty string. A set CheckStatus is
                    // translated to its database text by CheckStateTypeDBMap.
                    DbInstance.AddInParameter(cmd, "@SignStatus", DbType.String, searchFilter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.CheckStatus.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, searchFilter.IsSigned);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, searchFilter.ProductStyle);
                    // returnAll and isTotal are passed on unchanged. The bool isTotal is declared
                    // as Int32, so the provider receives it as 1 or 0.
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region //获取待我审批合同列表
        /// <summary> 
        /// //获取待我审批合同列表
        /// </summary>
        public DataTable SelectCheckContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            try
            {
                // Same parameter set as SelectMyContractList, but sent to spCRM_ContractExecList.
                // In place of @SignStatus it sends @chvOpinion, which is derived from the filter's
                // CheckActionType.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractExecList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(searchFilter.Keywords) ? string.Empty : searchFilter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, searchFilter.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, searchFilter.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, searchFilter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, searchFilter.ContractStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, searchFilter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, searchFilter.ProductID);
                    DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Decimal, searchFilter.UpperContractMoney);
                    DbInstance.AddInParameter(cmd, "@dblLowerContractMoney", DbType.Decimal, searchFilter.LowerContractMoney);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, searchFilter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, searchFilter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, searchFilter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@dtUpperNullityDate", DbType.DateTime, searchFilter.UpperNullityDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerNullityDate", DbType.DateTime, searchFilter.LowerNullityDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, searchFilter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, searchFilter.SortField);
                    DbInstance.AddInParameter(cmd, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID1", DbType.String, searchFilter.CreatorTypeID1);
                    // An unset CheckActionType becomes an empty string. A set one is translated
                    // through CheckActionTypeDBMap.
                    DbInstance.AddInParameter(cmd, "@chvOpinion", DbType.String, searchFilter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(searchFilter.CheckActionType.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, searchFilter.IsSigned);
                    DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, searchFilter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region//获取收到合同列表
        /// <summary> 
        /// //获取收到合同列表
        /// </summary>
        public DataTable SelectReceiveContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            try
            {
                // Runs spCRM_ContractReceiveList with the common filter parameters. It sends no
                // @chvSignState, but it adds @SignActionType.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractReceiveList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(searchFilter.Keywords) ? string.Empty : searchFilter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, searchFilter.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, searchFilter.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, searchFilter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, searchFilter.ContractStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, searchFilter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, searchFilter.ProductID);
                    DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Decimal, searchFilter.UpperContractMoney);
                    DbInstance.AddInParameter(cmd, "@dblLowerContractMoney", DbType.Decimal, searchFilter.LowerContractMoney);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, searchFilter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, searchFilter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, searchFilter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@dtUpperNullityDate", DbType.DateTime, searchFilter.UpperNullityDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerNullityDate", DbType.DateTime, searchFilter.LowerNullityDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, searchFilter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, searchFilter.SortField);
                    DbInstance.AddInParameter(cmd, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID1", DbType.String, searchFilter.CreatorTypeID1);
                    DbInstance.AddInParameter(cmd, "@SignStatus", DbType.String, searchFilter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.CheckStatus.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, searchFilter.IsSigned);
                    DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, searchFilter.ProductStyle);
                    // Unlike the other optional state parameters, an unset SignActionType is sent
                    // as null and not as an empty string.
                    DbInstance.AddInParameter(cmd, "@SignActionType", DbType.String, searchFilter.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(searchFilter.SignActionType.Value) : null);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region//获取下属合同列表
        /// <summary> 
        /// //获取下属合同列表
        /// </summary>
        public DataTable SelectAllContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal, int templeateId)
        {
            // Lists subordinate contracts through spCRM_ContractList. In addition to the common
            // filter parameters, it sends two SQL condition fragments built from the filter's
            // advanced conditions for the given template.
            try
            {
                string custormConditionStr, dyConditionStr;

                // The advanced conditions must be built before the command is created, because
                // building them runs a separate query through SelectAdvancedFieldList. Building
                // them can also change DataType, Value and MaxValue on the filter's condition
                // objects.
                GetAdvancedConditionList(searchFilter, templeateId, out custormConditionStr, out dyConditionStr);

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(searchFilter.Keywords) ? string.Empty : searchFilter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, searchFilter.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, searchFilter.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, searchFilter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, searchFilter.ContractStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, searchFilter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, searchFilter.ProductID);
                    DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Decimal, searchFilter.UpperContractMoney);
                    DbInstance.AddInParameter(cmd, "@dblLowerContractMoney", DbType.Decimal, searchFilter.LowerContractMoney);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, searchFilter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, searchFilter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, searchFilter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@dtUpperNullityDate", DbType.DateTime, searchFilter.UpperNullityDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerNullityDate", DbType.DateTime, searchFilter.LowerNullityDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, searchFilter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, searchFilter.SortField);
                    DbInstance.AddInParameter(cmd, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID1", DbType.String, searchFilter.CreatorTypeID1);
                    DbInstance.AddInParameter(cmd, "@SignStatus", DbType.String, searchFilter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.CheckStatus.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, searchFilter.IsSigned);
                    DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, searchFilter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);
                    // The two fragments are empty when the filter has no advanced conditions.
                    // Otherwise each fragment is a series of " AND ..." lines that the stored
                    // procedure adds to its own query.
                    DbInstance.AddInParameter(cmd, "@chvCustormCondition ", DbType.String, custormConditionStr);
                    DbInstance.AddInParameter(cmd, "@DynamicFields ", DbType.String, dyConditionStr);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region//合同详细信息
        /// <summary> 
        /// //合同详细信息
        /// </summary>
        public DataTable GetConractDetails(string typeId)
        {
            try
            {
                // Loads one contract with its display names resolved. Every join is a LEFT JOIN,
                // so the contract row comes back even when the employee, type, status, customer,
                // department, combo or office record is missing, and the matching name columns are
                // then null. Executor and receiver names come from fn_GetCobjectUser with the
                // roles 'Contract','Excutor' and 'Contract','Receiver'.
                string SQLString = @"SELECT 
                                A.*,
                                B.Name as EmployeeName,
                                c.name as TypeName,
                                h.Name as DepartmentName, 
                                d.name as StatusName,
                                E.name as CustName,
                                F.name as CreatorName,
                                c1.Name AS Combox1Name, 
	                            c2.Name AS Combox2Name 

                                ,office.id as useofficecontrol
                                ,office.HtmlFilePhyPath,ed.Name as EditorName

                                ,dbo.fn_GetCobjectUser(a.typeid,'Contract','Excutor') as ExcutorName 
                                ,dbo.fn_GetCobjectUser(a.typeid,'Contract','Receiver') as ReceiverName 
                                ,rm.Name AS ReplacementName

                                from CRM_CONTRACTMANAGE as A
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
		                        LEFT JOIN CRM_Employee as B on A.SignEmployeeID=B.TypeID
		                        LEFT JOIN CRM_CONTRACTCLASSFication1 as C On A.ContractClassID=C.id
		                        LEFT JOIN CRM_CONTRACTCLASSFication2 as D ON A.ContractStatus=D.ID
		                        LEFT JOIN CRM_Interunit as E on A.coInterunitTypeID=E.TypeID
		                        LEFT JOIN CRM_Employee as f on f.TypeID=A.CreatorTypeID 
		                        LEFT JOIN CRM_Department AS h ON A.Department =h.TypeID 
                                LEFT JOIN dbo.CRM_ContractManageCombox1 c1 ON A.combox1 = c1.ID
	                            LEFT JOIN dbo.CRM_ContractManageCombox2 c2 ON A.combox2 = c2.ID

                                left join dbo.CRM_OfficeFileData as office on a.typeid=office.CobjectTypeID and office.CobjectType = 'Contract'
                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID

                                Where a.TypeID=@TypeID;

  ";
                // The TypeID is bound as a parameter. An unknown id returns an empty table, so
                // callers must check the row count before they read Rows[0].
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }

        #endregion

        #region 合同回款

        /// <summary>
        /// Returns every payment-date row stored for one contract, with all the columns of
        /// CRM_ContractCoDate. This schedule is what InsertDate writes and what
        /// UpdateSalesRegisterState marks as done.
        /// </summary>
        public DataTable GetCoGatherDate(string typeId)
        {
            try
            {
                // The ContractTypeID column is matched against the contract's TypeID, which is the
                // same key that InsertDate uses.
                string SQLString = "select * from CRM_ContractCoDate  where ContractTypeID =@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }


        #region 插入日回款列表
        /// <summary> 
        /// 插入日回款列表
        /// </summary>
        public void InsertDate(string typeId, List<ContractGatherDateInfo> lst)
        {
            // Replaces the whole payment-date schedule of a contract with the given list, in one
            // batch. The existing rows are deleted first and then one row is inserted for each
            // list item. An empty list therefore only deletes.
            try
            {
                StringBuilder sb = new StringBuilder();
                // The delete is guarded by an existence check. Without it the delete would simply
                // affect no rows, so the guard only skips a delete that has nothing to remove.
                sb.Append(@" if exists (select 1 from CRM_ContractCoDate where ContractTypeID=@typeId) 
                                 begin 
                                    delete from CRM_ContractCoDate where ContractTypeID=@typeId
                                 end 
                              ");

                // index numbers the @dateValueN placeholders. It must stay in step with the
                // parameter loop below, which binds lst[i] to @dateValue{i}.
                int index = 0;
                foreach (ContractGatherDateInfo model in lst)
                {
                    // The five values fill the table's columns by position, because no column list
                    // is given. DateType and IsOK (as 0 or 1) are written into the SQL text, and
                    // the creation time is DateTime.Now formatted with the current culture inside
                    // quotes. For example, the second item gets "@dateValue1" as its date
                    // placeholder.
                    sb.AppendFormat("insert into CRM_ContractCoDate values(@typeId,{0},@dateValue{1},{2},'{3}') ", model.DateType, index, Convert.ToInt32(model.IsOK), DateTime.Now);
                    index++;
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    // Each date is bound as text produced by Convert.ToString, so its format
                    // follows the current culture. For a list of 3 items, this binds @dateValue0,
                    // @dateValue1 and @dateValue2.
                    for (int i = 0; i < lst.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@dateValue" + i, DbType.String, Convert.ToString(lst[i].DateValue));
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #endregion
        #region//我的最新合同详细信息
        /// <summary> 
        /// //最新合同详细信息
        /// </summary>
        public DataTable SelectConractDetailOfMyLast(string currentTypeId)
        {
            try
            {
                // Picks the contract with the highest ID among those created by the given
                // employee, and loads it with the same joined display names as GetConractDetails.
                // It omits the office, editor, executor, receiver and replacement columns.
                string SQLString = @"SELECT 
                                A.*,
                                B.Name as EmployeeName,
                                c.name as TypeName,
                                h.Name as DepartmentName, 
                                d.name as StatusName,
                                E.name as CustName,
                                F.name as CreatorName,
                                c1.Name AS Combox1Name, 
	                            c2.Name AS Combox2Name 

                                from CRM_CONTRACTMANAGE as A

		                        LEFT JOIN CRM_Employee as B on A.SignEmployeeID=B.TypeID
		                        LEFT JOIN CRM_CONTRACTCLASSFication1 as C On A.ContractClassID=C.id
		                        LEFT JOIN CRM_CONTRACTCLASSFication2 as D ON A.ContractStatus=D.ID
		                        LEFT JOIN CRM_Interunit as E on A.coInterunitTypeID=E.TypeID
		                        LEFT JOIN CRM_Employee as f on f.TypeID=A.CreatorTypeID 
		                        LEFT JOIN CRM_Department AS h ON A.Department =h.TypeID 
                                LEFT JOIN dbo.CRM_ContractManageCombox1 c1 ON A.combox1 = c1.ID
	                            LEFT JOIN dbo.CRM_ContractManageCombox2 c2 ON A.combox2 = c2.ID
                                Where a.TypeID=(select top 1 TypeID from CRM_CONTRACTMANAGE where CreatorTypeID=@CreatorTypeID order by ID desc);";

                // If the employee has created no contracts, the subquery yields null and the
                // result table is empty.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, currentTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }

        #endregion

        #region //获取合同拉取的商品
        /// <summary> 
        /// //获取合同拉取的商品
        /// </summary>
        public DataTable SelectContractCoCommodityList(string contractTypeId)
        {
            try
            {
                // Lists the commodity lines of one contract from CRM_SalesCoCommodity. coType=4
                // marks lines that belong to contracts; DeleteContract and the commodity search
                // conditions use the same value.
                string SQLString = @"SELECT a.*,b.Name,b.SerialNumber,b.Field1,b.Unit,b.Description,c.Name as Classification1Name  FROM CRM_SalesCoCommodity A Left Join Crm_Commodity B on (A.CommodityTypeID = B.TypeID) Left Join CRM_CommodityClassification1 c on (B.Classification1 = c.ID) where CoSalesTypeID=@TypeID and coType=4";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    // The contract's TypeID is matched against CoSalesTypeID, so lines of other
                    // kinds that have the same id are excluded by the coType filter.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, contractTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }

        #endregion

        #region //插入合同进展记录

        /// <summary>
        /// Inserts one progress record and writes the new identity back into record.ID. The
        /// caller's object is therefore changed and can be used afterwards to reference the stored
        /// row.
        /// </summary>
        public void InsertContractRecord(ContractProgressRecordInfo record)
        {
            try
            {
                // The batch ends by copying @@IDENTITY into the output parameter @id, which is
                // declared below with an initial value of 0.
                string sql = @"INSERT INTO CRM_ContractRecord(ContractTypeID,CreateDate,CreatorTypeID,Contentlen,Content,Status)values
                                    (@ContractTypeID,@CreateDate,@CreatorTypeID,@Contentlen,@Content,@Status) 
                                   set @id=@@IDENTITY";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ContractTypeID", DbType.String, record.ContractTypeID);
                    DbInstance.AddInParameter(cmd, "@CreateDate", DbType.DateTime, record.CreateDate);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, record.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@Contentlen", DbType.Int32, record.Contentlen);
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, record.Content);
                    DbInstance.AddInParameter(cmd, "@Status", DbType.String, record.Status);
                    DbInstance.AddOutParameter(cmd, "@id", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(cmd);

                    // The output value is converted with Convert.ToInt32 only after
                    // ExecuteNonQuery has finished, because output parameters are filled only when
                    // the command has completed.
                    record.ID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "id"));

                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }

        }

        #endregion

        #region //获取合同进展记录

        public DataTable SelectContractProgressRecord(string contractTypeId)
        {
            try
            {
                // Returns all progress records of a contract, newest first by ID. Because the join
                // to CRM_Employee is an INNER JOIN, records whose creator has no employee row are
                // left out.
                string SQLString = @"SELECT b.ID,b.CreatorTypeID,b.ContractTypeID,c.Name AS CreatorName,b.CreateDate,b.Content,b.ContentLen,b.Status FROM CRM_ContractRecord b INNER JOIN CRM_Employee c ON b.CreatorTypeID = c.TypeID   WHERE b.ContractTypeID=@TypeID ORDER BY b.id DESC";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, contractTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }

        #endregion

        #region //获取某条合同进展记录

        public DataTable SelectProgressRecordById(int recordId)
        {
            try
            {
                // Loads one progress record with the same columns and the same inner join as
                // SelectContractProgressRecord. An unknown id, or an unknown creator, gives an
                // empty table.
                string SQLString = @"SELECT b.ID,b.CreatorTypeID,b.ContractTypeID,c.Name AS CreatorName,b.CreateDate,b.Content,b.ContentLen,b.Status FROM CRM_ContractRecord b INNER JOIN CRM_Employee c ON b.CreatorTypeID = c.TypeID   WHERE b.ID=@id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, recordId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }

        #endregion

        #region//新增
        /// <summary> 
        /// //新增合同
        /// </summary>
        public int InsertContract(ref ContractDetail model)
        {
            // Creates a contract through spCRM_ContractAdd and returns the procedure's return
            // value. Only a return value of 0 writes the new TypeID back into model, so on any
            // other value model.TypeID keeps its previous value.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, model.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, model.ClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, model.ExecuteStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, model.CoInterunit_TypeID);
                    // A missing amount is stored as 0 instead of null.
                    DbInstance.AddInParameter(cmd, "@dblContractMoney", DbType.Decimal, model.Amount.HasValue ? model.Amount.Value : decimal.Zero);
                    DbInstance.AddInParameter(cmd, "@chvContractItem", DbType.String, model.Description);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, model.SignEmployeeID);
                    DbInstance.AddInParameter(cmd, "@dtSignDate", DbType.DateTime, model.SignDate);
                    DbInstance.AddInParameter(cmd, "@dtNullityDate", DbType.DateTime, model.NullityDate);
                    DbInstance.AddInParameter(cmd, "@intWorkFlowID", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, model.Department);
                    // A missing CheckType is sent as the database text for CheckMethodType.None.
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, model.CheckType.HasValue ? CheckMethodTypeDBMap.ToDBString(model.CheckType.Value) : CheckMethodTypeDBMap.ToDBString(CheckMethodType.None));
                    // The message method is always sent as SignMethodType.None, and the workflow
                    // id above is always 0; neither comes from the model.
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(SignMethodType.None));

                    DbInstance.AddInParameter(cmd, "@Append1", DbType.String, model.Append1);
                    DbInstance.AddInParameter(cmd, "@Append2", DbType.String, model.Append2);
                    DbInstance.AddInParameter(cmd, "@Field1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(cmd, "@Field2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(cmd, "@Field3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(cmd, "@Num1", DbType.Decimal, model.Num1);
                    DbInstance.AddInParameter(cmd, "@Num2", DbType.Decimal, model.Num2);
                    DbInstance.AddInParameter(cmd, "@Num3", DbType.Decimal, model.Num3);
                    DbInstance.AddInParameter(cmd, "@date1", DbType.DateTime, model.Date1);
                    DbInstance.AddInParameter(cmd, "@date2", DbType.DateTime, model.Date2);
                    DbInstance.AddInParameter(cmd, "@combox1", DbType.Int32, model.Combox1);
                    DbInstance.AddInParameter(cmd, "@combox2", DbType.Int32, model.Combox2);
                    DbInstance.AddInParameter(cmd, "@Num4", DbType.Decimal, model.Num4);
                    DbInstance.AddInParameter(cmd, "@Num5", DbType.Decimal, model.Num5);
                    DbInstance.AddInParameter(cmd, "@Num6", DbType.Decimal, model.Num6);
                    DbInstance.AddInParameter(cmd, "@Num7", DbType.Decimal, model.Num7);
                    DbInstance.AddInParameter(cmd, "@Num8", DbType.Decimal, model.Num8);
                    DbInstance.AddInParameter(cmd, "@Num9", DbType.Decimal, model.Num9);
                    DbInstance.AddInParameter(cmd, "@Num10", DbType.Decimal, model.Num10);
                    DbInstance.AddInParameter(cmd, "@Num11", DbType.Decimal, model.Num11);
                    DbInstance.AddInParameter(cmd, "@Num12", DbType.Decimal, model.Num12);
                    DbInstance.AddInParameter(cmd, "@Num13", DbType.Decimal, model.Num13);
                    DbInstance.AddInParameter(cmd, "@Field4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(cmd, "@Field5", DbType.String, model.Field5);
                    DbInstance.AddInParameter(cmd, "@TemplateID", DbType.Int32, model.TemplateID);
                    // The boolean UseOfficeControl is sent as the integer 1 or 0.
                    DbInstance.AddInParameter(cmd, "@UseOfficeControl", DbType.Int32, model.UseOfficeControl?1:0);
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, model.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, model.MobileDescription);
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, model.DataCleaningOk);
 


                    // The new contract id comes back in this output parameter, which is limited to
                    // 30 characters.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    // Declares the procedure's return value as @Error, so the result can be read
                    // back after execution.
                    DbInstance.AddParameter(cmd, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(cmd);

                    // errorCode is read only after ExecuteNonQuery has finished. A nonzero code is
                    // returned as it is, without being thrown, so callers must check it.
                    int errorCode = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Error"));
                    if (errorCode == 0)
                    {
                        model.TypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    }
                    return errorCode;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region //修改合同
        /// <summary> 
        /// //修改合同
        /// </summary>
        public int UpdateContract(string userTypeId, ContractDetail model)
        {
            // Updates a contract through spCRM_ContractEdit, using the same model fields as
            // InsertContract. The contract is identified by model.TypeID, and userTypeId is
            // recorded as the editor.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, model.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, model.SignEmployeeID);
                    DbInstance.AddInParameter(cmd, "@dtSignDate", DbType.DateTime, model.SignDate);
                    DbInstance.AddInParameter(cmd, "@dtNullityDate", DbType.DateTime, model.NullityDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, model.Department);
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, model.CheckType.HasValue ? CheckMethodTypeDBMap.ToDBString(model.CheckType.Value) : CheckMethodTypeDBMap.ToDBString(CheckMethodType.None));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(SignMethodType.None));
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, model.ClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, model.ExecuteStatus);
                    DbInstance.AddInParameter(cmd, "@intcoInterunitTypeID", DbType.String, model.CoInterunit_TypeID);
                    DbInstance.AddInParameter(cmd, "@dblContractMoney", DbType.Decimal, model.Amount.HasValue ? model.Amount.Value : decimal.Zero);
                    DbInstance.AddInParameter(cmd, "@chvContractItem", DbType.String, model.Description);
                    // Here TypeID is an input parameter that selects the row to change. In
                    // InsertContract it is an output parameter.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(cmd, "@Append1", DbType.String, model.Append1);
                    DbInstance.AddInParameter(cmd, "@Append2", DbType.String, model.Append2);
                    DbInstance.AddInParameter(cmd, "@Field1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(cmd, "@Field2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(cmd, "@Field3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(cmd, "@Num1", DbType.Decimal, model.Num1);
                    DbInstance.AddInParameter(cmd, "@Num2", DbType.Decimal, model.Num2);
                    DbInstance.AddInParameter(cmd, "@Num3", DbType.Decimal, model.Num3);
                    DbInstance.AddInParameter(cmd, "@date1", DbType.DateTime, model.Date1);
                    DbInstance.AddInParameter(cmd, "@date2", DbType.DateTime, model.Date2);
                    DbInstance.AddInParameter(cmd, "@combox1", DbType.Int32, model.Combox1);
                    DbInstance.AddInParameter(cmd, "@combox2", DbType.Int32, model.Combox2);
                    DbInstance.AddInParameter(cmd, "@Num4", DbType.Decimal, model.Num4);
                    DbInstance.AddInParameter(cmd, "@Num5", DbType.Decimal, model.Num5);
                    DbInstance.AddInParameter(cmd, "@Num6", DbType.Decimal, model.Num6);
                    DbInstance.AddInParameter(cmd, "@Num7", DbType.Decimal, model.Num7);
                    DbInstance.AddInParameter(cmd, "@Num8", DbType.Decimal, model.Num8);
                    DbInstance.AddInParameter(cmd, "@Num9", DbType.Decimal, model.Num9);
                    DbInstance.AddInParameter(cmd, "@Num10", DbType.Decimal, model.Num10);
                    DbInstance.AddInParameter(cmd, "@Num11", DbType.Decimal, model.Num11);
                    DbInstance.AddInParameter(cmd, "@Num12", DbType.Decimal, model.Num12);
                    DbInstance.AddInParameter(cmd, "@Num13", DbType.Decimal, model.Num13);
                    DbInstance.AddInParameter(cmd, "@Field4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(cmd, "@Field5", DbType.String, model.Field5);
                    DbInstance.AddInParameter(cmd, "@TemplateID", DbType.Int32, model.TemplateID);
                    DbInstance.AddInParameter(cmd, "@UseOfficeControl", DbType.Int32, model.UseOfficeControl?1:0);
                    // userTypeId is sent as @EditorTypeId. GetConractDetails later resolves this
                    // column to EditorName.
                    DbInstance.AddInParameter(cmd, "@EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, model.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, model.MobileDescription);
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, model.DataCleaningOk);


                    DbInstance.AddInParameter(cmd, "@intWorkFlowID", DbType.Int32, 0);
                    DbInstance.AddParameter(cmd, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(cmd);
                    // Returns the procedure's return value unchanged. Success or failure is left
                    // to the caller.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Error"));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region 更新合同执行状态
        /// <summary>
        /// 更新合同执行状态
        /// </summary>
        public void UpdateContractExecuteState(string contractId, int contractExecuteStateType)
        {
            // Sets the ContractStatus column of one contract. GetConractDetails joins this value
            // to CRM_CONTRACTCLASSFication2 to get StatusName.
            try
            {
                // The parameters are added below without the @ prefix and are matched to
                // @ContractStatus and @TypeID.
                string sql = @"update CRM_ContractManage set ContractStatus=@ContractStatus where TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "ContractStatus", DbType.Int32, contractExecuteStateType);
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, contractId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region//删除合同信息
        /// <summary> 
        /// //删除合同信息
        /// </summary>
        public void DeleteContract(string contractTypeId)
        {
            // Removes a contract and its dependent rows in one batch of seven DELETE statements,
            // all sharing the single TypeID parameter. This covers co-employees, comments,
            // progress records and their comments, commodity lines and office file data.
            try
            {
                StringBuilder sb = new StringBuilder();
                // Each statement is separated by a semicolon, so the whole batch runs as one
                // command execution.
                sb.Append("DELETE FROM CRM_ContractManage WHERE TypeID = @TypeID;");
                sb.Append("DELETE FROM CRM_ContractCoEmployee WHERE ContractTypeID = @TypeID;");
                sb.Append("DELETE FROM CRM_ContractPostil WHERE ContractTypeID = @TypeID;");
                sb.Append("DELETE FROM CRM_ContractRecordPostil WHERE ContractTypeID = @TypeID;");
                sb.Append("DELETE FROM CRM_ContractRecord WHERE ContractTypeID = @TypeID;");
                sb.Append("DELETE FROM CRM_SalesCoCommodity WHERE cosalestypeId=@TypeID and cotype=@CoType;");
                sb.Append("DELETE FROM CRM_OfficeFileData WHERE CobjectTypeID=@TypeID and CobjectType=@CobjectType;");
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, contractTypeId);
                    // CoType 4 restricts the commodity delete to contract lines, the same value
                    // used by SelectContractCoCommodityList.
                    DbInstance.AddInParameter(cmd, "CoType", DbType.String,4);
                    // The office file type is the database text for CrmBizObjectType.Contract, so
                    // office files of other object kinds that share the id are kept.
                    DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract)); 
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region//获取我的协同合同列表
        /// <summary> 
        /// //获取协同
        /// </summary>
        public DataTable SelectCoContractList(string usertypeid, ContractSearchFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                // Lists contracts linked to another object through spCRM_CoContractAddList, one
                // page at a time. The total row count is returned through the out parameter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoContractAddList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId.ReplaceSqlInjectChar());
                    // ObjectB is sent as the enum's ToString text, not through
                    // CrmBizObjectTypeDBMap. When it is unset, an empty string is sent.
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.String, filter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@LowerSignDate", DbType.DateTime, filter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@UpperSignDate", DbType.DateTime, filter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@SignEmpoyeeID", DbType.String, filter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@InterunitTypeID", DbType.String, filter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);


                    // @RowCount is an output parameter, which the procedure fills while it
                    // produces the page.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);

                    DataTable tab = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The count is read after the data set has been loaded. The direct (int) cast
                    // requires the procedure to have set @RowCount to an integer.
                    totalCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    return tab;

                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }

        }
        #endregion
        #region// 获取下一个签署人
        /// <summary> 
        /// 获取下一个签署人
        /// </summary>
        public DataTable SelectNextCheck(string TypeId)
        {
            // Finds the earliest signatory, by ID, who has not yet given an opinion. ISNULL maps a
            // null opinion to 'Null', so a stored text of 'Null' also counts as pending. An empty
            // table means no signatory is waiting.
            string SQLString = @"SELECT TOP 1 * FROM [CRM_ContractCoEmployee] WHERE [ContractTypeID]=@TypeId  and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }

        #endregion
        #region// 获取合同所属公司
        /// <summary> 
        /// 获取合同所属公司
        /// </summary>
        public string getContractInterunit(string TypeId)
        {
            // string.Format is called with no arguments and contains no braces, so the SQL text
            // stays as it is and the TypeId is bound as a parameter.
            string SQLString = string.Format(@"SELECT coInterunitTypeID FROM [CRM_ContractManage] WHERE [TypeID]=@TypeId");
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    // Returns the customer id of the contract as text. ExecuteScalar's result is
                    // converted with ToString, and any exception raised there goes through the
                    // generic catch.
                    return DbInstance.ExecuteScalar(cmd).ToString();
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion
        #region// 获取批复人员
        /// <summary> 
        /// 获取批复人员
        /// </summary>
        public DataTable SelectContractRecordCCList(string TypeId, int recordId)
        {
            // Lists the employees copied on one progress record. Remark holds the record id as
            // text, so recordId is converted to a string before binding, and every row gets the
            // constant Style 'CC'.
            string SQLString = string.Format(@"SELECT b.TypeID as EmployeeTypeID,b.[Name] as CoEmployeeName,Style='CC' FROM [CRM_ContractCoEmployee] a inner join CRM_Employee b on a.EmployeeTypeID=b.TypeID WHERE a.[ContractTypeID]=@TypeId and a.Remark=@recordId");
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    DbInstance.AddInParameter(cmd, "recordId", DbType.String, recordId.ToString());
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }

        #endregion

        #region //获取合同统计图所需信息

        public int SelectContractTotal() 
        {
            try
            {
                // Counts every contract row, with no filter on state, creator or department.
                string sql = "select count(*) from CRM_ContractManage";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        
        }
        #endregion

        #region//检查记录是否存在历史版本
        /// <summary>
        /// 检查记录是否存在历史版本
        /// </summary>
        public bool HasHistory(string szTypeID, CrmBizObjectType szCoObject = CrmBizObjectType.Contract)
        {
            try
            {
                // Returns true when an approved earlier version of the given contract exists. In
                // CRM_CoObject, the given contract (b) must be the ObjectB side of a link whose
                // ObjectA side (c) is a contract with SignStatus equal to the CheckPass text. Both
                // sides must have the object type szCoObject.
                string SQLString = @"
                Select top 1 1 From CRM_CoObject as a inner Join CRM_ContractManage as b on a.ObjectBTypeID = b.TypeID  and a.ObjectB=@CoObject
                inner join CRM_ContractManage c on a.ObjectATypeID=c.typeid and a.ObjectA=@CoObject
                where b.TypeID=@TypeID and c.SignStatus=@Status";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(szCoObject));
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, szTypeID);
                    DbInstance.AddInParameter(cmd, "@Status", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.CheckPass));
                    // The query selects the constant 1 for the first match. A non-null scalar
                    // therefore means such a link exists.
                    return DbInstance.ExecuteScalar(cmd) != null;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }

        }
        #endregion

        #region//重新送签
        /// <summary> 
        /// //重新送签
        /// </summary>
        public void ContractResubmit(string EmployeeTypeId, string orignalTypeId, string TypeID)
        {
            try
            {
                // Calls spCRM_ContractResubmit with the acting employee, the original contract id
                // and the new contract id. The procedure's return value is not read, so the caller
                // only learns of failure through an exception.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractResubmit"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, EmployeeTypeId);
                    DbInstance.AddInParameter(cmd, "@chvorignalTypeID", DbType.String, orignalTypeId);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, TypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region//获取窗体ID
        /// <summary> 
        /// //获取窗体ID
        /// </summary>
        public DataTable getFormID()
        {
            // Builds the lookup from the ContractField value of FormFieldType and the template id
            // 1, both fixed in code. It returns at most one row holding the form's ID.
            string SQLString = string.Format(@"SELECT TOP 1 ID FROM [CRM_CustomHtml] WHERE [FieldType]={0} and CoTemplateID={1}", (int)FormFieldType.ContractField, 1);
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region 扩展字段
        public DataTable SelectExtendFileds(int? templateID)
        {
            try
            {
                // Fetches the extension-field definitions for a template through
                // spCRM_ContractExtendFileds. A null templateID is passed on to the procedure as
                // it is.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractExtendFileds"))
                {
                    DbInstance.AddInParameter(cmd, "TemplateID", DbType.Int32, templateID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region 扩展字段
        public DataTable SelectExtFiledsList(int? templateID, bool returnAll)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractExtFieldsList"))
                {
                    // Lists the extension fields of a template. returnAll is sent as a boolean,
                    // and its meaning is decided inside spCRM_ContractExtFieldsList.
                    DbInstance.AddInParameter(cmd, "templateID", DbType.Int32, templateID);
                    DbInstance.AddInParameter(cmd, "returnAll", DbType.Boolean, returnAll);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion


        #region 根据模板查询高级设置自定义，非自定义，动态字段
        /// <summary>
        /// CoTemplateID
        /// </summary>
        public DataSet SelectAdvancedFieldList(int template)
        {
            try
            {
                // Returns three result tables that GetAdvancedConditionList reads by index: system
                // fields shown on the add form, non-system fields, and dynamic custom fields.
                // @FormID is taken from the default contract template with an empty SubType, not
                // from the template argument. The first two tables exclude five fixed tag names
                // and ShowType 30 and 34. The third table comes from either branch of the IF.
                string SQLString = @"
                                 DECLARE @FormID INT
                                SELECT TOP 1
                                        @FormID = FormID
                                FROM    CRM_ConstDefineCusSetting
                                WHERE   CoObject = 'Contract'
                                        AND CoTempletID = (SELECT TOP 1 a.TempletID from CRM_SystemTemplet a WHERE a.CobjectType='Contract' AND isDefault = 1 AND ISNULL(SubType,'')='');
                                
                                SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData,
                                      ShowType,
                                      0 AS IsDynamic,
                                      FormID,
                                      ID as RowID,
                                      CoTempletID as TemplateID
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'Contract' 
                                AND isShowInAdd = 1 
                                AND isSysData = 1
                                AND CoTempletID=@CoTempletID 
                                AND (TagObjectName<>'TAG_Contract_Excutor' and TagObjectName<>'TAG_Contract_Receiver' and TagObjectName<>'合同条款' and TagObjectName<>'合同类型' and TagObjectName<>'合同产品')
                                AND ShowType not in(30,34) 
                               order by isDetail, SortOrder asc ;

                                SELECT TagObjectName,
                                       TagObjectValue,
                                       CoTableField,
                                       isSysData,
                                       ShowType,
                                       0 AS IsDynamic,
                                       FormID,
                                       ID as RowID,
                                       CoTempletID as TemplateID
                                FROM    dbo.CRM_ConstDefineCusSetting 
                                WHERE   CoObject = 'Contract'
                                        AND isSysData = 0
                                        AND isShowInAdd = 1
                                        AND CoTempletID=@CoTempletID
                                        AND (TagObjectName<>'TAG_Contract_Excutor' and TagObjectName<>'TAG_Contract_Receiver' and TagObjectName<>'合同条款' and TagObjectName<>'合同类型' and TagObjectName<>'合同产品')
                                       AND ShowType not in(30,34) 
                                ORDER BY SortOrder ASC;
                               --自定义
                                IF EXISTS ( SELECT TOP 1
                                                    1
                                            FROM    CRM_ServiceExtendSetting
                                            WHERE   ServiceTypeID = @CoTempletID ) --有说明配置了自定义字段，直接读取用户配置的，没有的话就读取默认模板的
                                    BEGIN
                                        SELECT   b.Name as  TagObjectName,
                                                             b.DisplayName AS TagObjectValue,
                                                             b.Name AS CoTableField,
                                                             0 AS isSysData,
                                                             b.ShowType,
                                                             1 AS IsDynamic,
                                                            b.ConfigType as FormID,
                                                            b.ID as RowID,
                                                            b.CoTempletID as TemplateID
                                        FROM    dbo.CRM_ServiceExtendSetting a
                                                INNER JOIN dbo.CRM_CustomFieldConfig b ON b.Name = a.ConName
                                                                                        AND a.ServiceTypeID = @CoTempletID
                                        WHERE   b.ConfigType = @FormID
                                                AND b.isDel = 0
                                                AND a.isShowInAdd = 1
                                                AND b.isDetail = 0
                                                AND ShowType not in(30,34,105) 
                                    END
                                ELSE 
                                    BEGIN
                                        SELECT  ID ,
                                                Name as  TagObjectName,
                                                             DisplayName AS TagObjectValue,
                                                             Name AS CoTableField,
                                                             0 AS isSysData,
                                                             ShowType,
                                                             1 AS IsDynamic,
                                                            ConfigType as FormID,
                                                            ID as RowID,
                                                            CoTempletID as TemplateID
                                        FROM    CRM_CustomFieldConfig
                                        WHERE   ConfigType = @FormID
                                                AND isdel = 0
                                                AND isShowInAdd = 1
                                                AND isDetail = 0
                                                AND ShowType not in(30,34,105) 
                                    END
                                
                                
                        ";

                // The template id is bound once and used by all the statements in the batch. The
                // whole DataSet is returned so that callers can reach every result table.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLString))
                {
                    DbInstance.AddInParameter(cmd, "@CoTempletID", DbType.Int32, template);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region//私有方法，获取自定义和动态字段查询条件
        /// <summary>
        /// Turns the filter's advanced conditions into two strings of " AND ..." lines: one for
        /// built-in and custom columns, and one for dynamic fields. For "in" and "notin" it first
        /// looks up each field's ShowType to choose between a bit/list match and a text LIKE match.
        /// The condition objects are changed while this runs.
        /// </summary>
        private void GetAdvancedConditionList(ContractSearchFilter searchFilter, int templeateId, out string custormConditionStr, out string dyConditionStr)
        {
            // Both outputs start empty and stay empty when there are no conditions.
            custormConditionStr = string.Empty;
            dyConditionStr = string.Empty;
            StringWriter custormConditionStrBulder = new StringWriter();
            StringWriter dyConditionStrBulder = new StringWriter();
            // The field metadata query runs only when at least one condition exists, so an empty
            // filter costs no extra query.
            if (searchFilter.AdvancedConditionList != null && searchFilter.AdvancedConditionList.Count > 0)
            {
                // Tables[0], [1] and [2] are the system, non-system and dynamic field lists. They
                // are searched in that order below.
                DataSet ds = this.SelectAdvancedFieldList( templeateId);

                foreach (AdvancedQueryConditionInfo info in searchFilter.AdvancedConditionList)
                {
                    // A condition is skipped without any error if it is null, or if its FieldName
                    // or Condition is blank.
                    if (info != null && !string.IsNullOrWhiteSpace(info.FieldName) && !string.IsNullOrWhiteSpace(info.Condition))
                    {
                        // A condition is also skipped when both Value and MaxValue are blank.
                        // Having either one is enough to build a clause.
                        if (!string.IsNullOrWhiteSpace(info.Value) || !string.IsNullOrWhiteSpace(info.MaxValue))
                        {
                            string sqlWhere = string.Empty;
                            // Condition names are compared in lower case, so "IN", "In" and "in"
                            // all take this branch.
                            if (info.Condition.ToLower() == "in") //包含
                            {
                                bool find = true;
                                // A field's column is matched by exact string comparison with
                                // CoTableField. ShowType 3 or 4 marks the condition as Bit and 5
                                // marks it as PlainText, and the first such match ends the search.
                                // Any other ShowType keeps the search going and leaves DataType as
                                // the caller set it. int.Parse throws if ShowType is not a number.
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    if (dr["CoTableField"].ToString() == info.FieldName)
                                    {

                                        if (int.Parse(dr["showType"].ToString()) == 3 || int.Parse(dr["showType"].ToString()) == 4)
                                        {
                                            info.DataType = FieldAbstractDataType.Bit;
                                            find = false;
                                            break;
                                        }
                                        else if (int.Parse(dr["showType"].ToString()) == 5)
                                        {
                                            info.DataType = FieldAbstractDataType.PlainText;
                                            find = false;
                                            break;
                                        }
                                    }
                                }
                                // find is still true only if the system fields gave no ShowType 3,
                                // 4 or 5 match, so only then are the non-system fields searched.
                                if (find)
                                {
                                    foreach (DataRow dr in ds.Tables[1].Rows)
                                    {
                                        if (dr["CoTableField"].ToString() == info.FieldName)
                                        {

                                            if (int.Parse(dr["showType"].ToString()) == 3 || int.Parse(dr["showType"].ToString()) == 4)
                                            {
                                                info.DataType = FieldAbstractDataType.Bit;
                                                find = false;
                                                break;
                                            }
                                            else if (int.Parse(dr["showType"].ToString()) == 5)
                                            {
                                                info.DataType = FieldAbstractDataType.PlainText;
                                                find = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The dynamic fields are searched last, again only if no earlier
                                // table decided the type.
                                if (find)
                                {
                                    foreach (DataRow dr in ds.Tables[2].Rows)
                                    {
                                        if (dr["CoTableField"].ToString() == info.FieldName)
                                        {

                                            if (int.Parse(dr["showType"].ToString()) == 3 || int.Parse(dr["showType"].ToString()) == 4)
                                            {
                                                info.DataType = FieldAbstractDataType.Bit;
                                                find = false;
                                                break;
                                            }
                                            else if (int.Parse(dr["showType"].ToString()) == 5)
                                            {
                                                info.DataType = FieldAbstractDataType.PlainText;
                                                find = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A PlainText field may hold several values separated by commas.
                                // Each value becomes its own LIKE test on the bracket-quoted
                                // column.
                                if (info.DataType == FieldAbstractDataType.PlainText)
                                {
                                    // For example, Value "abc,def" on field Subject gives the
                                    // pieces " a.[Subject] like '%abc%'" and " a.[Subject] like
                                    // '%def%'". This branch expects Value to be set.
                                    List<string> valueList = info.Value.Split(',').Select(str => str ?? "").ToList();
                                    List<string> sqlCondition = new List<string>();
                                    foreach (string value in valueList)
                                    {
                                        sqlCondition.Add(string.Format(@" a.{0} like '%{1}%'", QuoteColumnName(info.FieldName), value.ReplaceSqlInjectChar()));
                                    }
                                    if (sqlCondition.Count > 0)
                                    {
                                        // The pieces are joined with " or " and wrapped in
                                        // parentheses, so the column name is already inside
                                        // sqlWhere. That is why the PlainText branches below add
                                        // only " AND " in front.
                                        sqlWhere = @" ( " + string.Join(" or ", sqlCondition) + " ) ";
                                    }
                                }
                                else
                                {
                                    // For every other type, each comma-separated value is quoted.
                                    // For example, Value "1,2" gives "IN ('1','2')", and the
                                    // column name is added later.
                                    sqlWhere = string.Format(@"IN ({0})", string.Join(",", info.Value.Split(',').ToList().Select(str => @"'" + str.ReplaceSqlInjectChar() + "'").ToList()));
                                }
                            }
                            else if (info.Condition.ToLower() == "notin") //不包含
                            {
                                // Same three-table ShowType lookup as the "in" branch, repeated
                                // for "notin".
                                bool find = true;
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    if (dr["CoTableField"].ToString() == info.FieldName)
                                    {

                                        if (int.Parse(dr["showType"].ToString()) == 3 || int.Parse(dr["showType"].ToString()) == 4)
                                        {
                                            info.DataType = FieldAbstractDataType.Bit;
                                            find = false;
                                            break;
                                        }
                                        else if (int.Parse(dr["showType"].ToString()) == 5)
                                        {
                                            info.DataType = FieldAbstractDataType.PlainText;
                                            find = false;
                                            break;
                                        }
                                    }
                                }
                                if (find)
                                {
                                    foreach (DataRow dr in ds.Tables[1].Rows)
                                    {
                                        if (dr["CoTableField"].ToString() == info.FieldName)
                                        {

                                            if (int.Parse(dr["showType"].ToString()) == 3 || int.Parse(dr["showType"].ToString()) == 4)
                                            {
                                                info.DataType = FieldAbstractDataType.Bit;
                                                find = false;
                                                break;
                                            }
                                            else if (int.Parse(dr["showType"].ToString()) == 5)
                                            {
                                                info.DataType = FieldAbstractDataType.PlainText;
                                                find = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (find)
                                {
                                    foreach (DataRow dr in ds.Tables[2].Rows)
                                    {
                                        if (dr["CoTableField"].ToString() == info.FieldName)
                                        {

                                            if (int.Parse(dr["showType"].ToString()) == 3 || int.Parse(dr["showType"].ToString()) == 4)
                                            {
                                                info.DataType = FieldAbstractDataType.Bit;
                                                find = false;
                                                break;
                                            }
                                            else if (int.Parse(dr["showType"].ToString()) == 5)
                                            {
                                                info.DataType = FieldAbstractDataType.PlainText;
                                                find = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A PlainText exclusion needs every value to be absent, so the NOT
                                // LIKE pieces are joined with " and " instead of " or ".
                                if (info.DataType == FieldAbstractDataType.PlainText)
                                {
                                    List<string> valueList = info.Value.Split(',').Select(str => str ?? "").ToList();
                                    List<string> sqlCondition = new List<string>();
                                    foreach (string value in valueList)
                                    {
                                        sqlCondition.Add(string.Format(@" a.{0} not like '%{1}%'", QuoteColumnName(info.FieldName), value.ReplaceSqlInjectChar()));
                                    }
                                    if (sqlCondition.Count > 0)
                                    {
                                        // For example, Value "abc,def" on Subject gives " (
                                        // a.[Subject] not like '%abc%' and  a.[Subject] not like
                                        // '%def%' ) ".
                                        sqlWhere = @" ( " + string.Join(" and ", sqlCondition) + " ) ";
                                    }
                                }
                                else
                                {
                                    // For example, Value "1,2" gives "NOT IN ('1','2')". The
                                    // column name is added when the line is written.
                                    sqlWhere = string.Format(@"NOT IN ({0})", string.Join(",", info.Value.Split(',').ToList().Select(str => @"'" + str.ReplaceSqlInjectChar() + "'").ToList()));
                                }
                            }
                            else if (info.Condition.ToLower() == "like")
                            {
                                // string.Join over a single-element array returns that element, so
                                // this is just the cleaned Value wrapped in '%...%'. For example,
                                // "abc" gives "LIKE '%abc%'".
                                sqlWhere = string.Format(@"LIKE '%{0}%'", string.Join(",", new string[] { info.Value.ReplaceSqlInjectChar() }));
                            }
                            else if (info.Condition.ToLower() == "between")
                            {

                                // "between" is handled only for Number and Date fields. For any
                                // other DataType, sqlWhere stays empty.
                                if (info.DataType == FieldAbstractDataType.Number)
                                {
                                    if (!string.IsNullOrWhiteSpace(info.Value) && !string.IsNullOrWhiteSpace(info.MaxValue))
                                    {
                                        // The upper bound is rounded up to a whole number and
                                        // written back into info.MaxValue. For example, Value
                                        // "10.5" and MaxValue "99.2" give "  BETWEEN 10.5 AND
                                        // 100". Both numbers are parsed and printed with the
                                        // current culture.
                                        info.MaxValue = Math.Ceiling(Convert.ToDouble(info.MaxValue)).ToString();
                                        sqlWhere = string.Format(@"  BETWEEN {0} AND {1}", Convert.ToDouble(info.Value).ToString(), info.MaxValue);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(info.Value))
                                    {
                                        // With only a lower bound, the value is compared as a
                                        // quoted literal, for example "  >= '10.5'".
                                        sqlWhere = string.Format(@"  >= '{0}'", info.Value.ReplaceSqlInjectChar());
                                    }
                                    else if (!string.IsNullOrWhiteSpace(info.MaxValue))
                                    {
                                        // With only an upper bound, the value is not rounded up,
                                        // so MaxValue "99.2" gives "  <= 99.2".
                                        sqlWhere = string.Format(@"  <= {0}", Convert.ToDouble(info.MaxValue).ToString());
                                    }
                                }
                                else if (info.DataType == FieldAbstractDataType.Date)
                                {
                                    if (!string.IsNullOrWhiteSpace(info.Value))
                                    {
                                        // The lower date is moved back one day and then passed
                                        // through ToLateNight and ToCommonFormat, and the result
                                        // is stored back into info.Value. Because the condition
                                        // object is changed, building the conditions twice from
                                        // the same filter shifts the date twice.
                                        info.Value = Convert.ToDateTime(info.Value).AddDays(-1).ToLateNight().ToCommonFormat();
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.MaxValue))
                                    {
                                        // The upper date is passed through ToLateNight and
                                        // ToCommonFormat without a day shift, and is also written
                                        // back into the condition.
                                        info.MaxValue = Convert.ToDateTime(info.MaxValue).ToLateNight().ToCommonFormat();
                                    }
                                    // Depending on which bounds exist after the rewrite, the
                                    // clause becomes a quoted BETWEEN, a quoted >=, or a quoted
                                    // <=.
                                    if (!string.IsNullOrWhiteSpace(info.Value) && !string.IsNullOrWhiteSpace(info.MaxValue))
                                    {
                                        sqlWhere = string.Format(@" BETWEEN '{0}' AND '{1}'", info.Value, info.MaxValue);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(info.Value))
                                    {
                                        sqlWhere = string.Format(@"  >= '{0}'", info.Value);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(info.MaxValue))
                                    {
                                        sqlWhere = string.Format(@"  <= '{0}'", info.MaxValue);
                                    }

                                }

                            }
                            else
                            {
                                // Every other condition must be one of the operators that
                                // ToComparisonOperator accepts. For example, "=" with Value "abc"
                                // gives "= 'abc' ". An unknown operator throws an
                                // ArgumentException, which the calling list method reports as a
                                // ProgramException.
                                sqlWhere = string.Format("{0} '{1}' ", ToComparisonOperator(info.Condition), info.Value.ReplaceSqlInjectChar());
                            }

                            // Non-dynamic conditions go to the custom string and dynamic ones go
                            // to the dynamic string. Both strings are sent separately to
                            // spCRM_ContractList.
                            if (!info.IsDynamic)
                            {
                                // The lower-cased field name selects a fixed column or subquery.
                                // The aliases a, b, e, f, h, c1 and c2 are not defined here, so
                                // these fragments only work inside a query that declares them.
                                // GetConractDetails uses the same letters for contract, signer,
                                // customer, creator, department and the two combo tables.
                                switch (info.FieldName.ToLower())
                                {
                                    // For example, field "CustName" with "= 'X' " writes " AND
                                    // e.name = 'X' ".
                                    case "custname":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND e.name {0}", sqlWhere));
                                        break;
                                    case "statusname":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.ContractStatus {0}", sqlWhere));
                                        break;
                                    case "departmentname":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND h.name {0}", sqlWhere));
                                        break;
                                    case "employeename":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND b.name {0}", sqlWhere));
                                        break;
                                    case "orderofsign":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.OrderOfSign {0}", sqlWhere));
                                        break;
                                    case "creatorname":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND f.name {0}", sqlWhere));
                                        break;
                                    // The combo fields are matched on c1.id and c2.id, so their
                                    // values must be ids, not display names.
                                    case "combox1name":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND c1.id {0}", sqlWhere));
                                        break;
                                    case "combox2name":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND c2.id {0} ", sqlWhere));
                                        break;
                                    // Each commodity field is turned into a subquery over the
                                    // contract's commodity lines (CoType 4). A contract matches if
                                    // any one of its lines meets the condition.
                                    case "commodity_serialnumber":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType = 4 And B.[SerialNumber] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_name":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType = 4 And B.[name] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_qty":
                                        // Quantity, price and the other line amounts are read
                                        // directly from CRM_SalesCoCommodity, without joining the
                                        // commodity master table.
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType = 4 And qty {0} )", sqlWhere));
                                        break;
                                    case "commodity_price":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType = 4 And price {0} )", sqlWhere));
                                        break;
                                    case "commodity_discount":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType = 4 And discount {0} )", sqlWhere));
                                        break;
                                    case "commodity_sum":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType = 4 And sum {0} )", sqlWhere));
                                        break;
                                    case "commodity_field1":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType = 4 And B.[field1] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_unit":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType = 4 And B.[unit] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_note":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType = 4 And A.[note] {0} )", sqlWhere));
                                        break;
                                    case "commodity_classification1":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID inner join CRM_CommodityClassification1 c on c.id=b.Classification1  Where A.CoType = 4 And c.[name] {0} )", sqlWhere));
                                        break;
                                    case "commodity_discountprice":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity Where CoType=4 And [DiscountPrice] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_discountsum":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [DiscountSum] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_taxrate":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [TaxRate] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_taxprice":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [TaxPrice] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_taxsum":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [TaxSum] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_tax":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Tax] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_num1":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Num1] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_num2":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Num2] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_num3":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Num3] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_date1":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Date1] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_date2":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Date2] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_text1":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Text1] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_text2":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Text2] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_text3":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Text3] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_text4":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Text4] {0}) ", sqlWhere));
                                        break;
                                    case "commodity_text5":
                                        custormConditionStrBulder.WriteLine(string.Format(@" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=4 And [Text5] {0}) ", sqlWhere));
                                        break;
                                    default:
                                        // Any other built-in or custom column is written as
                                        // a.[Field] followed by the clause. A PlainText clause
                                        // already names its column, so it is written after " AND "
                                        // as it is.
                                        if (info.DataType == FieldAbstractDataType.PlainText)
                                        {
                                            custormConditionStrBulder.WriteLine(string.Format(@" AND {0}", sqlWhere));
                                        }
                                        else
                                        {
                                            custormConditionStrBulder.WriteLine(string.Format(@" AND a.{0} {1}", QuoteColumnName(info.FieldName), sqlWhere));
                                        }

                                        break;
                                }
                            }
                            else
                            {
                                // Dynamic fields follow the same rule: PlainText clauses are used
                                // as they are, and all others are prefixed with the bracket-quoted
                                // column on alias a.
                                if (info.DataType == FieldAbstractDataType.PlainText)
                                {
                                    dyConditionStrBulder.WriteLine(string.Format(@" AND {0}", sqlWhere));
                                }
                                else
                                {
                                    dyConditionStrBulder.WriteLine(string.Format(@" AND a.{0} {1}", QuoteColumnName(info.FieldName), sqlWhere));
                                }

                            }
                        }
                    }
                }
                // WriteLine has ended each clause with a newline. The collected text becomes the
                // output only here, inside the branch that runs when conditions exist.
                custormConditionStr = custormConditionStrBulder.ToString();
                dyConditionStr = dyConditionStrBulder.ToString();
            }
        }

        /// <summary>
        /// Wraps a column name in square brackets after trimming it, and doubles any closing
        /// bracket inside the name. For example, " Num1 " gives "[Num1]" and "a]b" gives "[a]]b]".
        /// </summary>
        private static string QuoteColumnName(string name)
        {
            return "[" + name.Trim().Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Accepts only the seven plain comparison operators and returns the trimmed operator. For
        /// example, " &gt;= " gives "&gt;=". Any other text throws an ArgumentException.
        /// </summary>
        private static string ToComparisonOperator(string condition)
        {
            // Only surrounding spaces are removed. Case does not matter for symbols, and words
            // like "in" or "like" are handled before this method is called.
            string op = condition.Trim();
            switch (op)
            {
                case "=":
                case "<>":
                case "!=":
                case ">":
                case "<":
                case ">=":
                case "<=":
                    return op;
                default:
                    throw new ArgumentException("Unsupported condition operator: " + op);
            }
        }
        #endregion

        #region 更新回款日期列表的状态
        /// <summary> 
        /// 更新回款日期列表的状态
        /// </summary>
        public void UpdateSalesRegisterState(string id, bool isOK = true)
        {
            try
            {
                // Marks one payment-date row by its ID. IsOk is set to the given flag (true by
                // default) and HandleDate is set to today's date without a time.
                string sql = @"update CRM_ContractCoDate set IsOk=@IsOk,HandleDate=@HandleDate where ID=@ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Passing false marks the date as not done again, but HandleDate is still set
                    // to today's date.
                    DbInstance.AddInParameter(cmd, "@IsOk", DbType.Boolean, isOK);
                    DbInstance.AddInParameter(cmd, "@HandleDate", DbType.DateTime, DateTime.Today);
                    DbInstance.AddInParameter(cmd, "@ID", DbType.String, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region 获取合同回款

        #region //获取合同回款列表
        /// <summary> 
        /// 获取合同回款列表
        /// </summary>
        public DataTable SelectContractGather(ExchangeLogListFilter search, int pageIndex, int pageSize, bool calColTotal = false)
        {
            try
            {
                // Lists contract payment records through spCRM_ContractGatherList, with amount,
                // date, customer-class and state filters taken from an ExchangeLogListFilter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractGatherList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(search.Keywords) ? string.Empty : search.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Decimal, search.LowerSum);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Decimal, search.UpperSum);
                    DbInstance.AddInParameter(cmd, "@chvCommonityName", DbType.String, search.CommonityName);
                    DbInstance.AddInParameter(cmd, "@chvBuyer", DbType.String, search.Buyer);
                    DbInstance.AddInParameter(cmd, "@chvCreator", DbType.String, search.Creator);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, search.Department);
                    DbInstance.AddInParameter(cmd, "@dtGetMoneyDateLower", DbType.DateTime, search.GetMoneyDateLower);
                    DbInstance.AddInParameter(cmd, "@dtGetMoneyDateUpper", DbType.DateTime, search.GetMoneyDateUpper);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, search.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, search.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, search.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@interunitStyle", DbType.String, search.InterunitStyle);
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification1", DbType.String, search.InterunitClassification1);
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification2", DbType.String, search.InterunitClassification2);
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification3", DbType.String, search.InterunitClassification3);
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification4", DbType.String, search.InterunitClassification4);

                    DbInstance.AddInParameter(cmd, "@InterunitExpField1", DbType.String, search.InterunitExpField1);
                    DbInstance.AddInParameter(cmd, "@InterunitExpField2", DbType.String, search.InterunitExpField2);
                    DbInstance.AddInParameter(cmd, "@InterunitExpField3", DbType.String, search.InterunitExpField3);

                    // The filter's IsComplete value is sent in the parameter named @ContractType.
                    DbInstance.AddInParameter(cmd, "@ContractType", DbType.Int32, search.IsComplete);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, search.SortField);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, search.ProductStyle);
                    DbInstance.AddInParameter(cmd, "@handlerTypeId", DbType.String, search.HandlerTypeId);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@CheckState", DbType.String, search.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(search.CheckState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@SignState", DbType.String, search.SignState.HasValue ? SignStateTypeDBMap.ToDBString(search.SignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@IsAudit", DbType.Int32, search.IsAudit);
                    // calColTotal is a bool declared as Int32, so it is sent as 1 or 0. Its
                    // meaning is decided inside the procedure.
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Int32, calColTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }
        #endregion


        #endregion


        ///<summary>
        ///获取快到期合同
        ///</summary>
        public DataTable SelectContractExpiredList(ContractSearchFilter searchFilter, string currentTypeId, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                // Lists contracts that are close to expiry for the given employee through
                // spCRM_ContractExpiredList, one page at a time. The total row count is returned
                // through the out parameter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractExpiredList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(searchFilter.Keywords) ? string.Empty : searchFilter.Keywords.ReplaceSqlInjectChar());
                    // ExpiredDay is the look-ahead window passed to the procedure unchanged; this
                    // method does no date arithmetic.
                    DbInstance.AddInParameter(cmd, "@ExpiredDay", DbType.Int32, searchFilter.ExpiredDay);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, searchFilter.ContractStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, searchFilter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Decimal, searchFilter.UpperContractMoney);
                    DbInstance.AddInParameter(cmd, "@dblLowerContractMoney", DbType.Decimal, searchFilter.LowerContractMoney);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, searchFilter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, searchFilter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, searchFilter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, searchFilter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@SignStatus", DbType.String, searchFilter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.CheckStatus.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@currentTypeID", DbType.String, currentTypeId);
                    DbInstance.AddInParameter(cmd, "@PageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // The total is returned through an output parameter of size 4, which the
                    // procedure fills while it produces the page.
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);
                    DataTable tab = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Convert.ToInt32 is used here instead of a direct cast, so any numeric type
                    // the provider returns is accepted.
                    totalCount =Convert.ToInt32( DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return tab;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
        }



        #region 更新合同简要和 手机版描述
        public void UpdateAbstractAndMobileDescption(ContractDetail topic)
        {
            try
            {
                // Stores the plain-text abstract and the mobile description of one contract,
                // identified by topic.TypeID.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("update CRM_ContractManage set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, topic.MobileDescription);
                    // DataCleaningOk is always set to true here, whatever value the topic object
                    // holds.
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, true);
                    DbInstance.AddInParameter(cmd, "@typeid", DbType.String, topic.TypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex); throw new ProgramException(ex.Message); }

        }
        #endregion
    }
}
