/*
 * Reads and writes contract data in a SQL Server database. It covers paged contract lists through
 * stored procedures, single-contract detail joined with lookup names, line items, comments,
 * progress records and co-object links, and it inserts, updates and deletes contracts. Every
 * method builds one DbCommand from DbInstance, binds typed parameters, runs it once and hands back
 * a DataTable, a scalar or an output value. Nullable enum filters are turned into database text
 * through the *DBMap helpers before they are bound. All methods share one error pattern:
 * CrmCustomException passes through unchanged, while other failures are logged through Logger and
 * rethrown as ProgramException.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// The class declares no fields. Each public method creates and disposes its own command, and
    /// none of them opens a transaction, so the outcome of one call never depends on an earlier
    /// call in this class.
    /// </summary>
    public class ContractManagerDAL : CrmDalBase
    {
        /// <summary>
        /// The constructor sets nothing. All data a call needs arrives through its arguments, apart
        /// from DbInstance, Logger and CurrentUserInfo.
        /// </summary>
        public ContractManagerDAL()
        {
            
        }

        #region 查询
        /// <summary>
        /// Runs spCRM_ContractListMine with the full search filter and the paging values, and
        /// returns the first result set. SelectCheckContractList and SelectAllContractList bind the
        /// identical parameter list and differ only in the procedure name. A new filter field
        /// therefore has to be added to all three, and also to SelectReceiveContractList, whose
        /// list differs slightly.
        /// </summary>
        public DataTable SelectMyContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            DataTable result;
            try
            {
                // The command is disposed when the using block ends. The DataTable from
                // ExecuteDataSet stays usable after that, because a DataSet holds its rows in
                // memory and not as an open reader.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractListMine"))
                {
                    // Each name has to match a parameter of the stored procedure exactly,
                    // including spellings such as @chvSignEmpoyeeID and @chvPageNo. The parameters
                    // are matched by name, so the order of these calls does not matter.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, searchFilter.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, searchFilter.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, searchFilter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, searchFilter.ContractStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, searchFilter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, searchFilter.ProductID);
                    // The upper and lower money bounds are passed on unchanged. No check here
                    // ensures that the lower bound is below the upper one, and any handling of
                    // unset bounds happens in the procedure.
                    DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Decimal, searchFilter.UpperContractMoney);
                    DbInstance.AddInParameter(cmd, "@dblLowerContractMoney", DbType.Decimal, searchFilter.LowerContractMoney);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, searchFilter.SignEmpoyeeID);
                    // The four date bounds, like every other filter field, reach the database
                    // exactly as the filter holds them, with no range or ordering check in this
                    // method.
                    DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, searchFilter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, searchFilter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@dtUpperNullityDate", DbType.DateTime, searchFilter.UpperNullityDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerNullityDate", DbType.DateTime, searchFilter.LowerNullityDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, searchFilter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, searchFilter.Department);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, searchFilter.SortField);
                    // pageIndex is bound under the name @chvPageNo with DbType.Int32, next to
                    // @nPageSize. Neither value is validated, so zero or negative numbers reach
                    // the procedure as given.
                    DbInstance.AddInParameter(cmd, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID1", DbType.String, searchFilter.CreatorTypeID1);
                    // An unset CheckStatus is sent as an empty string rather than NULL. A set
                    // value is turned into its database text by CheckStateTypeDBMap, so the
                    // procedure receives '' when there is no status filter.
                    DbInstance.AddInParameter(cmd, "@SignStatus", DbType.String, searchFilter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(searchFilter.CheckStatus.Value) : string.Empty);
                    // ChvSignState follows the same rule through SignStateTypeDBMap: an empty
                    // string when the nullable has no value, otherwise the mapped text.
                    DbInstance.AddInParameter(cmd, "@chvSignState", DbType.String, searchFilter.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(searchFilter.ChvSignState.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, searchFilter.IsSigned);
                    // returnAll and isTotal are forwarded without interpretation. isTotal is a
                    // bool bound with DbType.Int32, so the provider has to convert true and false
                    // to 1 and 0.
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);

                    // Only the first result set is kept. A procedure that returns no result set
                    // makes Tables[0] throw, and the general catch below logs that and wraps it.
                    result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // throw; rethrows CrmCustomException with its type and stack trace intact. This
                // catch sits before the Exception catch, so such errors reach the caller without
                // being logged or rewrapped.
                throw;
            }
            catch (DbException ex)
            {
                // Provider errors are logged with the DATA_ACCESS_ERROR text followed by ex
                // formatted as a string, which includes its type, message and stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // The new ProgramException carries only ex.Message and does not attach the
                // original exception. The log entry just above is the only place where the
                // original type and stack trace are kept.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure ends up here with the UNKNOWN_ERROR text. One example is a
                // null searchFilter, which throws NullReferenceException while parameters are
                // being bound.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            // result is assigned only inside the try. Every catch path throws, so this return is
            // reached only after the procedure has run successfully.
            return result;
        }

        /// <summary>
        /// Uses the same filter, paging and error handling as SelectMyContractList, but runs
        /// against spCRM_ContractExecList.
        /// </summary>
        public DataTable SelectCheckContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            DataTable result;
            try
            {
                // Only the procedure name differs from SelectMyContractList. Which rows and
                // columns come back depends entirely on spCRM_ContractExecList.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractExecList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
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
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);

                    // As in the other list methods, only the first result set is returned to the
                    // caller.
                    result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return result;
        }

        public DataTable SelectReceiveContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            DataTable result;
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractReceiveList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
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
                    // When SignActionType is unset, this parameter gets null, where @SignStatus
                    // gets string.Empty. The two unset filters therefore reach the procedure in
                    // different forms, and how null is sent is left to DbInstance.
                    DbInstance.AddInParameter(cmd, "@SignActionType", DbType.String, searchFilter.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(searchFilter.SignActionType.Value) : null);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);

                    // Only the first table is returned. Any extra result sets from
                    // spCRM_ContractReceiveList are dropped.
                    result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Uses the same parameter list as SelectMyContractList, against spCRM_ContractList. This
        /// method adds no restriction by the signed-in user itself, so any narrowing by person or
        /// department comes from filter fields such as CreatorTypeID or Department.
        /// </summary>
        public DataTable SelectAllContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            DataTable result;
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, searchFilter.Keywords);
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
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);

                    // The first result set is the whole return value. Paging and totals depend on
                    // how the procedure reads @returnAll and @isTotal.
                    result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the contract with the given TypeID, together with display names taken from the
        /// lookup tables. An unknown TypeID yields an empty table rather than an error.
        /// </summary>
        public DataTable GetConractDetails(string typeId)
        {
            try
            {
                // All joins are LEFT JOINs, so the contract row comes back even when its signer,
                // class, status, customer, creator, department or combo values have no match; the
                // matching name column is then NULL. CRM_Employee is joined twice, as B for the
                // signer and as F for the creator.
                string sql = @"SELECT 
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
                                Where a.TypeID=@TypeID;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // typeId is only ever bound as a parameter and never concatenated into the SQL
                    // text.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
                    // The table is returned from inside the using block, and the command is
                    // disposed as control leaves it.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Loads the same joined detail as GetConractDetails. Instead of a given contract, it picks
        /// the newest contract created by the given user.
        /// </summary>
        public DataTable SelectConractDetailOfMyLast(string currentTypeId)
        {
            try
            {
                // Newest means the highest ID among rows with that CreatorTypeID. For example, if
                // a creator has contracts with IDs 7 and 12, the row with ID 12 is returned. If
                // the user created none, the subquery yields NULL, the WHERE matches nothing and
                // the table is empty.
                string sql = @"SELECT 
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
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // currentTypeId is compared with CreatorTypeID, so the caller passes an
                    // employee TypeID here, not a contract TypeID.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, currentTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the line items of a contract. Only rows with coType=4 are included, so rows
        /// stored under another coType do not appear here.
        /// </summary>
        public DataTable SelectContractCoCommodityList(string contractTypeId)
        {
            try
            {
                // Both joins are LEFT JOINs, so a line item whose commodity or commodity class is
                // missing still appears, with NULL Name, SerialNumber, Unit and
                // Classification1Name. CoSalesTypeID holds the contract TypeID, and DeleteContract
                // clears these same rows.
                string sql =
                    "SELECT a.*,b.Name,b.SerialNumber,b.Field1,b.Unit,b.Description,c.Name as Classification1Name  FROM CRM_SalesCoCommodity A " +
                    "Left Join Crm_Commodity B on (A.CommodityTypeID = B.TypeID) " +
                    "Left Join CRM_CommodityClassification1 c on (B.Classification1 = c.ID) " +
                    "where CoSalesTypeID=@TypeID and coType=4";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, contractTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Adds one comment to a contract in CRM_ContractPostil. commentInfo.TypeID is written as
        /// the contract's TypeID.
        /// </summary>
        public void InsertContractComment(CommentInfo commentInfo)
        {
            try
            {
                // CreateDate is filled by getdate() on the server, so the timestamp follows the
                // database clock, and no date from commentInfo is used. SelectContractPostilList
                // sorts on this column.
                string sql =
                    "INSERT INTO CRM_ContractPostil(ContractTypeID,CreatorTypeID,[Content],CreateDate) VALUES (@ContractTypeID,@CreatorTypeID,@Content,getdate())";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameters are added in a different order from the VALUES list. That
                    // works only because they are matched by name.
                    DbInstance.AddInParameter(cmd, "@ContractTypeID", DbType.String, commentInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, commentInfo.Content);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, commentInfo.CreatorTypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Has the same shape as InsertContractComment but writes to CRM_ContractRecordPostil, the
        /// table that SelectRecordPostilsByRecordId reads. commentInfo.TypeID goes into that
        /// table's ContractTypeID column.
        /// </summary>
        public void InsertContractRecordComment(CommentInfo commentInfo)
        {
            try
            {
                string sql =
                    "INSERT INTO CRM_ContractRecordPostil(ContractTypeID,CreatorTypeID,[Content],CreateDate) VALUES (@ContractTypeID,@CreatorTypeID,@Content,getdate())";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ContractTypeID", DbType.String, commentInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, commentInfo.Content);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, commentInfo.CreatorTypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists a contract's comments, newest first by createDate, with each author's name and
        /// duty.
        /// </summary>
        public DataTable SelectContractPostilList(string contractTypeId)
        {
            try
            {
                // The LEFT JOIN keeps comments whose CreatorTypeID has no CRM_Employee row; their
                // Name and Duty come back NULL.
                string sql =
                    @"SELECT a.*,b.[Name],b.[Duty] FROM CRM_ContractPostil AS a LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID WHERE a.ContractTypeID=@TypeID order by a.createDate desc";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, contractTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Reads the CRM_ContractRecordPostil rows whose ContractTypeID column equals recordId.
        /// They are sorted oldest first, the opposite order from SelectContractPostilList.
        /// </summary>
        public DataTable SelectRecordPostilsByRecordId(string recordId)
        {
            try
            {
                // Duty passes through isnull, so a comment with no matching employee, or an
                // employee without a duty, gives an empty string in that column instead of NULL.
                string sql =
                    @"SELECT a.*,b.[Name],isnull(b.[Duty],'') FROM CRM_ContractRecordPostil AS a 
                                    LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID 
                                    WHERE a.ContractTypeID=@recordId order by a.createDate";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@recordId", DbType.String, recordId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Deletes one contract comment by its integer ID. The affected-row count from
        /// ExecuteNonQuery is not checked, so an ID that matches nothing deletes nothing and raises
        /// no error.
        /// </summary>
        public void DeleteContractPostil(int id)
        {
            try
            {
                string sql = @"DELETE FROM CRM_ContractPostil WHERE ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Inserts a progress record and writes the new identity value back into record.ID, so the
        /// caller's object carries its key once the call returns.
        /// </summary>
        public void InsertContractRecord(ContractProgressRecordInfo record)
        {
            try
            {
                // The INSERT and the assignment to @id run in the same batch, so @@IDENTITY is
                // read in the same session straight after the insert. Unlike the comment inserts,
                // CreateDate comes from the record and not from getdate().
                string sql =
                    @"INSERT INTO CRM_ContractRecord(ContractTypeID,CreateDate,CreatorTypeID,Contentlen,Content,Status)values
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
                    // Declared as an Int32 output parameter so that the identity value can be read
                    // back after ExecuteNonQuery.
                    DbInstance.AddOutParameter(cmd, "@id", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(cmd);
                    // Convert.ToInt32 throws if the value comes back as DBNull. That failure is
                    // logged and rethrown as ProgramException, record.ID keeps its old value, and
                    // the row has already been inserted.
                    record.ID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "id"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists a contract's progress records, newest first by ID, each with the name of its
        /// creator.
        /// </summary>
        public DataTable SelectContractProgressRecord(string contractTypeId)
        {
            try
            {
                // The INNER JOIN on CRM_Employee drops any record whose CreatorTypeID has no
                // employee row. The list can therefore be shorter than the number of records
                // stored for the contract.
                string sql =
                    @"SELECT b.ID,b.CreatorTypeID,b.ContractTypeID,c.Name AS CreatorName,b.CreateDate,b.Content,b.ContentLen,b.Status FROM CRM_ContractRecord b INNER JOIN CRM_Employee c ON b.CreatorTypeID = c.TypeID   WHERE b.ContractTypeID=@TypeID ORDER BY b.id DESC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, contractTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Loads a single progress record by ID, with the same columns as
        /// SelectContractProgressRecord. Because of the same INNER JOIN, a record whose creator is
        /// missing returns an empty table.
        /// </summary>
        public DataTable SelectProgressRecordById(int recordId)
        {
            try
            {
                string sql =
                    @"SELECT b.ID,b.CreatorTypeID,b.ContractTypeID,c.Name AS CreatorName,b.CreateDate,b.Content,b.ContentLen,b.Status FROM CRM_ContractRecord b INNER JOIN CRM_Employee c ON b.CreatorTypeID = c.TypeID   WHERE b.ID=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, recordId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Creates a contract through spCRM_ContractAdd and returns the TypeID that the procedure
        /// produces. The detail, comment, record, state and delete methods all take that string as
        /// their key.
        /// </summary>
        public string InsertContract(ContractDetail model)
        {
            string result;
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, model.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, model.ClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, model.ExecuteStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, model.CoInterunit_TypeID);
                    DbInstance.AddInParameter(cmd, "@dblContractMoney", DbType.Decimal, model.Amount);
                    DbInstance.AddInParameter(cmd, "@chvContractItem", DbType.String, model.Description);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID", DbType.String, model.SignEmployeeID);
                    DbInstance.AddInParameter(cmd, "@dtSignDate", DbType.DateTime, model.SignDate);
                    DbInstance.AddInParameter(cmd, "@dtNullityDate", DbType.DateTime, model.NullityDate);
                    // The workflow id is always sent as 0, and no field of ContractDetail feeds
                    // it. UpdateContract does the same.
                    DbInstance.AddInParameter(cmd, "@intWorkFlowID", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, model.Department);
                    // CheckType.Value throws InvalidOperationException when CheckType is null, so
                    // callers must set it. That failure becomes a ProgramException before anything
                    // is executed.
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    // The send-message method is fixed to OfflineForm, whatever the model holds.
                    // UpdateContract sends the same fixed value.
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(SignMethodType.OfflineForm));
                    DbInstance.AddInParameter(cmd, "@Append1", DbType.String, model.Append1);
                    DbInstance.AddInParameter(cmd, "@Append2", DbType.String, model.Append2);
                    DbInstance.AddInParameter(cmd, "@Field1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(cmd, "@Field2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(cmd, "@Field3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(cmd, "@Num1", DbType.Int32, model.Num1);
                    DbInstance.AddInParameter(cmd, "@Num2", DbType.Int32, model.Num2);
                    DbInstance.AddInParameter(cmd, "@Num3", DbType.Int32, model.Num3);
                    DbInstance.AddInParameter(cmd, "@date1", DbType.DateTime, model.Date1);
                    DbInstance.AddInParameter(cmd, "@date2", DbType.DateTime, model.Date2);
                    DbInstance.AddInParameter(cmd, "@combox1", DbType.Int32, model.Combox1);
                    DbInstance.AddInParameter(cmd, "@combox2", DbType.Int32, model.Combox2);
                    // Output parameter of size 30 that receives the TypeID generated by the
                    // procedure.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The value is read only after ExecuteNonQuery has finished. If it comes back
                    // as DBNull, ToString gives an empty string instead of throwing.
                    result = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Updates an existing contract through spCRM_ContractEdit, using model.TypeID to pick the
        /// row. The fields are bound in a different order from InsertContract, which works because
        /// parameters are matched by name.
        /// </summary>
        public void UpdateContract(ContractDetail model)
        {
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
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(SignMethodType.OfflineForm));
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.Int32, model.ClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, model.ExecuteStatus);
                    // This parameter is named @intcoInterunitTypeID, not @chvcoInterunitTypeID as
                    // in InsertContract, although both carry a string. Each name has to match its
                    // own procedure.
                    DbInstance.AddInParameter(cmd, "@intcoInterunitTypeID", DbType.String, model.CoInterunit_TypeID);
                    DbInstance.AddInParameter(cmd, "@dblContractMoney", DbType.Decimal, model.Amount);
                    DbInstance.AddInParameter(cmd, "@chvContractItem", DbType.String, model.Description);
                    // TypeID is an input here, whereas InsertContract receives it as an output.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(cmd, "@Append1", DbType.String, model.Append1);
                    DbInstance.AddInParameter(cmd, "@Append2", DbType.String, model.Append2);
                    DbInstance.AddInParameter(cmd, "@Field1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(cmd, "@Field2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(cmd, "@Field3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(cmd, "@Num1", DbType.Int32, model.Num1);
                    DbInstance.AddInParameter(cmd, "@Num2", DbType.Int32, model.Num2);
                    DbInstance.AddInParameter(cmd, "@Num3", DbType.Int32, model.Num3);
                    DbInstance.AddInParameter(cmd, "@date1", DbType.DateTime, model.Date1);
                    DbInstance.AddInParameter(cmd, "@date2", DbType.DateTime, model.Date2);
                    DbInstance.AddInParameter(cmd, "@combox1", DbType.Int32, model.Combox1);
                    DbInstance.AddInParameter(cmd, "@combox2", DbType.Int32, model.Combox2);
                    DbInstance.AddInParameter(cmd, "@intWorkFlowID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Changes only the ContractStatus of one contract with a plain UPDATE, without going
        /// through spCRM_ContractEdit. An unknown TypeID updates no rows and raises no error.
        /// </summary>
        public void UpdateContractExecuteState(string contractId, int contractExecuteStateType)
        {
            try
            {
                string sql = @"update CRM_ContractManage set ContractStatus=@ContractStatus where TypeID=@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // This is the same integer that InsertContract and UpdateContract send as
                    // @intContractStatus from ExecuteStatus. GetConractDetails resolves it to
                    // StatusName through CRM_CONTRACTCLASSFication2.
                    DbInstance.AddInParameter(cmd, "ContractStatus", DbType.Int32, contractExecuteStateType);
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, contractId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes a contract together with the rows tied to it: co-employee entries, comments,
        /// progress records, record comments and line items.
        /// </summary>
        public void DeleteContract(string contractTypeId)
        {
            try
            {
                // The six statements are joined into one batch and sent in a single
                // ExecuteNonQuery call. Every statement reuses the same @TypeID value, and
                // semicolons separate them.
                StringBuilder cmdText = new StringBuilder();

                cmdText.Append("DELETE FROM CRM_ContractManage WHERE TypeID = @TypeID;");
                cmdText.Append("DELETE FROM CRM_ContractCoEmployee WHERE ContractTypeID = @TypeID;");
                cmdText.Append("DELETE FROM CRM_ContractPostil WHERE ContractTypeID = @TypeID;");
                cmdText.Append("DELETE FROM CRM_ContractRecordPostil WHERE ContractTypeID = @TypeID;");
                cmdText.Append("DELETE FROM CRM_ContractRecord WHERE ContractTypeID = @TypeID;");
                // Only line items whose cotype equals @CoType are deleted here, and @CoType is
                // sent as 4, the same value SelectContractCoCommodityList reads contract items
                // with. Any change to either number must be matched against the other.
                cmdText.Append("DELETE FROM CRM_SalesCoCommodity WHERE cosalestypeId=@TypeID and cotype=@CoType");

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, contractTypeId);
                    // The number 4 is sent as a DbType.String value, so SQL Server compares cotype
                    // against the text "4".
                    DbInstance.AddInParameter(cmd, "CoType", DbType.String, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得合作合同
        /// </summary>
        /// <param name="mainObjectType">主业务类型</param>
        /// <param name="mainObjectId">主业务id</param>
        /// <param name="maxCount">要显示合的数量</param>
        /// <returns></returns>
        public DataTable SelectCoContractList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount,
            int pageIndex = -1, int pageSize = 30)
        {
            try
            {
                // Object A is the caller's main object, whose type is turned into text by
                // CrmBizObjectTypeDBMap. Object B is always Contract, and maxCount is passed as
                // the record limit.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract));
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    // CurrentUserInfo.TypeID is read at call time, so the result also depends on
                    // who is signed in, not only on the arguments.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // When omitted, pageIndex defaults to -1 and pageSize to 30. What -1 means is
                    // decided inside the procedure, not in this method.
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Pages through spCRM_CoContractAddList for the co-object named in the filter and also
        /// returns the total match count through totalCount.
        /// </summary>
        public DataTable SelectCoContractList(ContractSearchFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoContractAddList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    // CoObjectTypeId and Keywords pass through ReplaceSqlInjectChar before
                    // binding, unlike the other filter strings. A null value in either reaches
                    // that call first, so its null handling decides whether this line throws.
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.String, filter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@LowerSignDate", DbType.DateTime, filter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@UpperSignDate", DbType.DateTime, filter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@SignEmpoyeeID", DbType.String, filter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // Output parameter for the total row count across all pages. It is declared
                    // before execution so that the procedure can fill it.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);
                    DataTable result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The count is read after ExecuteDataSet has fully read the results. The
                    // direct (int) cast fails if the value is DBNull or of another type, and that
                    // failure is wrapped as ProgramException.
                    totalCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns at most one row: the lowest-ID CRM_ContractCoEmployee row of the contract with
        /// Style 'Signatary' whose opinion is still marked unset.
        /// </summary>
        public DataTable SelectNextCheck(string TypeId)
        {
            // opinion='Null' compares against the four-letter text Null, not SQL NULL, so a row
            // whose opinion column is really NULL is not picked. The SQL text is a constant built
            // before the try.
            string sql = "SELECT TOP 1 * FROM [CRM_ContractCoEmployee] WHERE [ContractTypeID]=@TypeId  and opinion='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the coInterunitTypeID of one contract as a string.
        /// </summary>
        public string getContractInterunit(string TypeId)
        {
            string sql = "SELECT coInterunitTypeID FROM [CRM_ContractManage] WHERE [TypeID]=@TypeId";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    // ExecuteScalar gives the first column of the first row. If an unknown TypeID
                    // makes it return null, ToString throws, and that is logged and rethrown as
                    // ProgramException. A row whose column is NULL yields DBNull, whose ToString
                    // is an empty string.
                    return DbInstance.ExecuteScalar(cmd).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists the employees copied on one progress record: the CRM_ContractCoEmployee rows of
        /// the contract whose Remark holds the record id.
        /// </summary>
        public DataTable SelectContractRecordCCList(string TypeId, int recordId)
        {
            // string.Format has no placeholders here, so the text passes through unchanged, and
            // both values arrive as parameters. Style='CC' is a constant column added to every
            // row, not a filter, and the INNER JOIN drops entries whose employee row is missing.
            string sql = string.Format("SELECT b.TypeID as EmployeeTypeID,b.[Name] as CoEmployeeName,Style='CC' FROM "
               + "[CRM_ContractCoEmployee] a inner join CRM_Employee b on a.EmployeeTypeID=b.TypeID WHERE a.[ContractTypeID]=@TypeId and a.Remark=@recordId");
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    // Remark is compared as text, so recordId is converted with ToString first.
                    // For example, record 15 is looked up as '15'.
                    DbInstance.AddInParameter(cmd, "recordId", DbType.String, recordId.ToString());
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Counts every row in CRM_ContractManage, with no filter by user, status or date.
        /// </summary>
        public int SelectContractTotal()
        {
            try
            {
                string sql = @"select count(*) from CRM_ContractManage";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Convert.ToInt32 turns the scalar count into an int. An empty table gives 0.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
