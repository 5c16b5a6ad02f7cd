/*
 * Reads and writes sales registers and the money-collection records that hang off them. Stored
 * procedures handle the lists, statistics, inserts and edits, and inline SQL handles single-row
 * lookups, date updates, deletes and collection bookkeeping. Each method sends one command or
 * batch through DbInstance and returns the first result table, a scalar or nothing, and the class
 * declares no fields of its own. The register totals PayMoney and ArMoney are kept in step with
 * collection records by InsertGatherMoney, GatherMoneyAudit and DeleteGatherMoney, while
 * CanEditPayMoney and UpdateFirstGatherMoney cover a register with at most one record. Every
 * method maps failures the same way: CrmCustomException passes through unchanged, and other errors
 * are logged and rethrown as ProgramException.
 */
using System;
using System.Linq;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data.Common;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Data access for sales registers. A register is identified by a string TypeID, and its
    /// collection records in CRM_SalesRegisterRecord point back to it through CoSaleRegisterTypeID,
    /// which is the key most methods below filter on.
    /// </summary>
    public class SalesLogManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns one page of registers matching the filter by passing every filter field, the
        /// page position and the total flag to spCRM_SalesRegisterList. Filtering, sorting, paging
        /// and any totals row are all done by the procedure. The export variant further down runs a
        /// different procedure and pages in memory instead.
        /// </summary>
        public DataTable GetList(ExchangeLogListFilter search, int pageIndex, int pageSize, bool calColTotal = false)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SalesRegisterList"))
                {
                    DbInstance.AddInParameter(dbCmd, "@chvKeywords", DbType.String, search.Keywords);
                    DbInstance.AddInParameter(dbCmd, "@numLowerSum", DbType.Decimal, search.LowerSum);
                    DbInstance.AddInParameter(dbCmd, "@numUpperSum", DbType.Decimal, search.UpperSum);
                    DbInstance.AddInParameter(dbCmd, "@chvCommonityName", DbType.String, search.CommonityName);
                    DbInstance.AddInParameter(dbCmd, "@chvBuyer", DbType.String, search.Buyer);
                    DbInstance.AddInParameter(dbCmd, "@chvSeller", DbType.String, search.Seller);
                    DbInstance.AddInParameter(dbCmd, "@chvCompanyName", DbType.String, search.CompanyName);
                    DbInstance.AddInParameter(dbCmd, "@chvCreator", DbType.String, search.Creator);
                    DbInstance.AddInParameter(dbCmd, "@chvDepartment", DbType.String, search.Department);
                    DbInstance.AddInParameter(dbCmd, "@dtmDateLowerLimit", DbType.DateTime, search.DateLowerLimit);
                    DbInstance.AddInParameter(dbCmd, "@dtmDateUpperLimit", DbType.DateTime, search.DateUpperLimit);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, search.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "@interunitStyle", DbType.String, search.InterunitStyle);
                    DbInstance.AddInParameter(dbCmd, "@intInterunitClassification1", DbType.String, search.InterunitClassification1);
                    DbInstance.AddInParameter(dbCmd, "@intInterunitClassification2", DbType.String, search.InterunitClassification2);
                    DbInstance.AddInParameter(dbCmd, "@intInterunitClassification3", DbType.String, search.InterunitClassification3);
                    DbInstance.AddInParameter(dbCmd, "@intInterunitClassification4", DbType.String, search.InterunitClassification4);
                    DbInstance.AddInParameter(dbCmd, "@InterunitExpField1", DbType.String, search.InterunitExpField1);
                    DbInstance.AddInParameter(dbCmd, "@InterunitExpField2", DbType.String, search.InterunitExpField2);
                    DbInstance.AddInParameter(dbCmd, "@InterunitExpField3", DbType.String, search.InterunitExpField3);
                    DbInstance.AddInParameter(dbCmd, "@chvIsComplete", DbType.Int32, search.IsComplete);
                    DbInstance.AddInParameter(dbCmd, "@chvSortField", DbType.String, search.SortField);
                    // Paging values are handed over untouched; how the procedure counts pages
                    // (from 0 or 1) is decided there, not here.
                    DbInstance.AddInParameter(dbCmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCmd, "@intPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCmd, "@calColTotal", DbType.Boolean, calColTotal);
                    // Only the first result set is read. If the procedure returns no result set,
                    // indexing Tables[0] throws, and that error reaches the general catch below
                    // and comes back as ProgramException.
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Errors already raised as CrmCustomException are rethrown as they are, so they
                // keep their type and stack. This catch must stay ahead of the general Exception
                // catch, because C# rejects a catch for a derived type placed after one for its
                // base.
                throw;
            }
            catch (DbException dbEx)
            {
                // The full exception text, with its stack, goes only to the log, behind the
                // localized data-access prefix and a line break.
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                // Callers receive a ProgramException that carries only the database error's
                // message, so the original exception type is not visible to them.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any error that is neither a CrmCustomException nor a DbException ends up here.
                // That includes failures inside the method itself, such as indexing a missing
                // result table or converting a scalar.
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Reads the Value column of the CRM_SystemParameter row whose Parameter is CompanyName, as
        /// plain text with no parameters.
        /// </summary>
        public string GetCommpanyName()
        {
            try
            {
                // The scalar is turned into text with ToString. A NULL Value comes back as an
                // empty string, because DBNull converts to empty text.
                return DbInstance.ExecuteScalar(CommandType.Text, "Select Value From [CRM_SystemParameter] WHERE Parameter = 'CompanyName'").ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns only the ID column of every collection record that belongs to the given
        /// register. The table is empty when the register has none.
        /// </summary>
        public DataTable GetSalesRegisterRecord(string typeId)
        {
            try
            {
                // The ID column is an integer key. The int overload of SelectReturnedMoneyLog,
                // GatherMoneyAudit and DeleteGatherMoney each take one of these values.
                string strSelect = @"SELECT ID FROM CRM_SalesRegisterRecord WHERE CoSaleRegisterTypeID=@typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSelect))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Loads one register row with all of its own columns, plus display names looked up from
        /// other tables. Every join is a LEFT JOIN, so a register whose seller, buyer, creator or
        /// linkman has no matching row is still returned, with NULL in that name column.
        /// </summary>
        public DataTable GetDetailBy(string typeId)
        {
            try
            {
                // Creator and CreatorName both come from employee joins on the register's
                // CreatorTypeID. SellerName and BuyerName both come from CRM_InterUnit, matched on
                // different keys of the register.
                string strSelect = @"SELECT a.*,c.[Name] AS [SellerName],d.[Name] AS [BuyerName],e.[Name] AS [Creator],f.[Name] as [LinkmanName] ,g.name as [CreatorName]
								 FROM [CRM_SalesRegister] AS a								
								 LEFT JOIN [CRM_InterUnit] AS c ON a.[SellerTypeID] = c.[TypeID]
								 LEFT JOIN [CRM_InterUnit] AS d ON a.[BuyerTypeID] = d.[TypeID]
								 LEFT JOIN [CRM_Employee] AS e ON a.[CreatorTypeID] = e.[TypeID]
								 LEFT JOIN [CRM_Linkman] AS f ON a.[LinkmanTypeId] = f.[TypeID]
                                 LEFT JOIN [CRM_EMPLOYEE] as g on g.typeId=a.[CreatorTypeId]
								 WHERE a.TypeID = @typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSelect))
                {
                    // Unlike GetSalesRegisterRecord above, the key is passed through
                    // ReplaceSqlInjectChar before it is bound as a parameter.
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Builds the single-row data set used to export one register. It combines the register's
        /// money and date columns, buyer contact details from vwCRM_Interunit, classification
        /// names, department name, virtual profit, and sums of audited and unaudited collections.
        /// </summary>
        public DataTable SelectEntityExportBy(string typeId)
        {
            try
            {
                // Seller falls back to a fixed literal when no CRM_InterUnit row matches.
                // Registers saved through InsertModel or UpdateModel store an empty seller key, so
                // they show that literal unless an interunit row has an empty TypeID. The Linkman,
                // Job and phone columns are read from the register's own Field2 to Field5.
                // AuditPayMoney sums records with IsAudit 1 and NotAuditPayMoney those with
                // IsAudit 0. Either sum is NULL when no record qualifies, and records with a NULL
                // IsAudit fall in neither.
                string strSelect = @"SELECT d.name as BuyerName,d.telephone as BuyerTel,d.Email as BuyerEmail,d.fax as BuyerFax, d.Field1 as BuyerAddress,
                    d.Field5 as BuyerPostCode, i.name as BuyerHy,f.name as BuyerDq,
                    a.DeliveryDate,a.GetMoneyDate,a.Description,a.Subject, a.[TypeID],SumMoney=a.[Sum],a.[PayMoney],a.[ArMoney],a.[SellingDate],a.[CreatorTypeID],a.CreateDate,isNull(c.[Name],'本公司') AS [Seller],d.[Name] AS [Buyer],e.[Name] AS [Creator]    
                    ,Linkman=a.Field2,Job=a.Field3,OfficePhone=a.Field4,MobilePhone=a.Field5,a.LinkmanTypeId,isnull(p.name ,'') as DepartmentName,   ISNULL( k.VirtualProfit,0) as VirtualProfit,
                    AuditPayMoney=(select sum(nGetMoney) from CRM_SalesRegisterRecord where CoSaleRegisterTypeID=a.TypeID and IsAudit=1),  
                    NotAuditPayMoney=(select sum(nGetMoney) from CRM_SalesRegisterRecord where CoSaleRegisterTypeID=a.TypeID and IsAudit=0)    
                    FROM [CRM_SalesRegister] AS a    
                    LEFT JOIN [CRM_InterUnit] AS c ON a.[SellerTypeID] = c.[TypeID]    
                    LEFT JOIN [CRM_department] AS p ON a.[department] = p.[TypeID]    
                    LEFT JOIN [vwCRM_Interunit] AS d ON a.[BuyerTypeID] = d.[TypeID]    
                    LEFT JOIN [vwcrm_VirtualProfitSalesRegister] AS k ON a.[TypeID] = k.[CoSalesTypeID]   
                    LEFT JOIN [CRM_LinkMan] AS o ON a.linkmanTypeId=o.TypeId 
                    LEFT JOIN [CRM_InterunitClassification3] AS f ON d.[Classification3] = f.[ID]
                    LEFT JOIN [CRM_InterunitClassification2]AS i ON d.[Classification2] = i.[ID]
                    LEFT JOIN [CRM_Employee] AS e ON a.[CreatorTypeID] = e.[TypeID]  
                    WHERE  a.typeId =@typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSelect))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the Name of the CRM_Interunit row with the given TypeID, converted to text with
        /// ToString.
        /// </summary>
        public string GetCoInterunitName(string typeId)
        {
            try
            {
                string strSelect = @"SELECT Name from CRM_Interunit where TypeID=@typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSelect))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteScalar(dbCmd).ToString();
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sets DeliveryDate and LinkManTypeID together in one statement. A caller that only wants
        /// to change the date must pass the register's current linkman, or the linkman is
        /// overwritten too.
        /// </summary>
        public void UpdateDeliveryDate(string deliveryDate, string linkManTypeID, string typeId)
        {
            try
            {
                string strUpdate = @"UPDATE CRM_SalesRegister SET DeliveryDate = @deliveryDate,LinkManTypeID=@linkManTypeID WHERE TypeID =@typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strUpdate))
                {
                    // The date is bound as a string, so the database converts the text to its
                    // column type. The caller must send a format the server can parse, or the
                    // statement fails and comes back as ProgramException.
                    DbInstance.AddInParameter(dbCmd, "@deliveryDate", DbType.String, deliveryDate);
                    DbInstance.AddInParameter(dbCmd, "@linkManTypeID", DbType.String, linkManTypeID);
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    // The affected-row count is thrown away, so an unknown typeId updates nothing
                    // and raises no error.
                    DbInstance.ExecuteNonQuery(dbCmd).ToString();
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sets only GetMoneyDate. The date goes in as text, exactly as in UpdateDeliveryDate, and
        /// a typeId that matches nothing changes nothing without error.
        /// </summary>
        public void UpdateGetMoneyDate(string getMoneyDate, string typeId)
        {
            try
            {
                string strUpdate = @"UPDATE CRM_SalesRegister SET GetMoneyDate =@getMoneyDate WHERE TypeID = @typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strUpdate))
                {
                    DbInstance.AddInParameter(dbCmd, "@getMoneyDate", DbType.String, getMoneyDate);
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbCmd).ToString();
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Creates a register through spCRM_SalesRegisterAdd and returns the TypeID the procedure
        /// generates. The output parameter holds at most 30 characters, the same width
        /// DeleteGatherMoney uses for its register key.
        /// </summary>
        public string InsertModel(ExchangeLogInfo model)
        {
            try
            {
                string newID = "";
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SalesRegisterAdd"))
                {
                    // The output parameter must be declared before execution so the procedure can
                    // fill it.
                    DbInstance.AddOutParameter(dbCmd, "@chvTypeID", DbType.String, 30);
                    // Seller is always sent as an empty string; only the buyer comes from the
                    // model.
                    DbInstance.AddInParameter(dbCmd, "@chvSellerTypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCmd, "@chvBuyerTypeID", DbType.String, model.BuyerTypeID);

                    DbInstance.AddInParameter(dbCmd, "@chvType", DbType.String, model.Type);
                    DbInstance.AddInParameter(dbCmd, "@numSum", DbType.Decimal, model.Sum);
                    DbInstance.AddInParameter(dbCmd, "@numPayMoney", DbType.String, model.PayMoney);
                    DbInstance.AddInParameter(dbCmd, "@numArMoney", DbType.Decimal, model.ArMoney);
                    DbInstance.AddInParameter(dbCmd, "@dtmSellingDate", DbType.DateTime, model.SellingDate);
                    // UpdateModel sends no creator, so this insert is the only place in this class
                    // where CreatorTypeID is supplied.
                    DbInstance.AddInParameter(dbCmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(dbCmd, "@chvDepartment", DbType.String, model.Department);
                    DbInstance.AddInParameter(dbCmd, "@intDepartmentRange", DbType.Int32, model.DepartmentRange);
                    DbInstance.AddInParameter(dbCmd, "@chvDescription", DbType.String, model.Description);
                    DbInstance.AddInParameter(dbCmd, "@chvField1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(dbCmd, "@chvField2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(dbCmd, "@chvField3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(dbCmd, "@chvField4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(dbCmd, "@chvField5", DbType.String, model.Field5);
                    DbInstance.ExecuteNonQuery(dbCmd);
                    // The generated key can only be read after ExecuteNonQuery has run the
                    // procedure. Reading it earlier returns nothing useful.
                    newID = DbInstance.GetParameterValue(dbCmd, "chvTypeID").ToString();
                }
                return newID;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Rewrites an existing register through spCRM_SalesRegisterEdit, keyed by model.TypeID. It
        /// sends the same fields as InsertModel except the creator, and the seller is again forced
        /// to an empty string.
        /// </summary>
        public void UpdateModel(ExchangeLogInfo model)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SalesRegisterEdit"))
                {
                    DbInstance.AddInParameter(dbCmd, "@chvTypeID", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@chvSellerTypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCmd, "@chvBuyerTypeID", DbType.String, model.BuyerTypeID);

                    DbInstance.AddInParameter(dbCmd, "@chvType", DbType.String, model.Type);
                    DbInstance.AddInParameter(dbCmd, "@numSum", DbType.Decimal, model.Sum);
                    DbInstance.AddInParameter(dbCmd, "@numPayMoney", DbType.String, model.PayMoney);
                    DbInstance.AddInParameter(dbCmd, "@numArMoney", DbType.Decimal, model.ArMoney);
                    DbInstance.AddInParameter(dbCmd, "@dtmSellingDate", DbType.DateTime, model.SellingDate);
                    DbInstance.AddInParameter(dbCmd, "@chvDepartment", DbType.String, model.Department);
                    DbInstance.AddInParameter(dbCmd, "@intDepartmentRange", DbType.Int32, model.DepartmentRange);
                    DbInstance.AddInParameter(dbCmd, "@chvDescription", DbType.String, model.Description);
                    DbInstance.AddInParameter(dbCmd, "@chvField1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(dbCmd, "@chvField2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(dbCmd, "@chvField3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(dbCmd, "@chvField4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(dbCmd, "@chvField5", DbType.String, model.Field5);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public void Delete(string typeId)
        {
            try
            {
                string strDelete = @"DELETE FROM CRM_CustomTableCoObject WHERE CoObject = 'SaleRegister' And CoObjectTypeID =@typeId
                    DELETE FROM [CRM_SalesRegister] WHERE [TypeID]=@typeId
                    DELETE FROM [CRM_SalesRegisterRecord] WHERE [CoSaleRegisterTypeID]=@typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strDelete))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbCmd).ToString();
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Cleans up data that refers to a register without deleting the register row itself;
        /// Delete does that. Sales tasks whose Field2 holds the key get Field2 set to empty text.
        /// Collection records, unread-message rows and messages whose Source is 'SalesRegister' are
        /// deleted.
        /// </summary>
        public void DeleteOther(string typeId)
        {
            try
            {
                string strDelete = @"UPDATE CRM_SalesTask SET Field2 = '' WHERE Field2 =@typeId
                    DELETE FROM [CRM_SalesRegisterRecord] WHERE [CoSaleRegisterTypeID] =@typeId
                    DELETE FROM CRM_MessageNoRead WHERE Source = 'SalesRegister' AND SourceTypeID =@typeId
                    DELETE FROM CRM_Message WHERE Source = 'SalesRegister' AND SourceTypeID =@typeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strDelete))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbCmd).ToString();
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the customer sales report procedure. Filter values, paging and the total flag are
        /// all passed through, and here the page size and index come from the filter rather than
        /// from separate arguments.
        /// </summary>
        public DataTable SelectCustomerSaleStatisticsList(CustomerSaleStatisticsFilter filter, bool isTotal = false)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SalesRegisterReportCustomSales"))
                {
                    DbInstance.AddInParameter(dbCmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCmd, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(dbCmd, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    DbInstance.AddInParameter(dbCmd, "@chvCommonityName", DbType.String, filter.CommonityName);
                    DbInstance.AddInParameter(dbCmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dbCmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dbCmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dbCmd, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(dbCmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "@flag", DbType.String, filter.Flag);
                    DbInstance.AddInParameter(dbCmd, "@TopNo", DbType.Int32, filter.TopNo);
                    DbInstance.AddInParameter(dbCmd, "@chvSortField", DbType.String, filter.SortField);
                    // The total flag is a bool but is declared as Int32 here, while GetList
                    // declares the same procedure-side name as Boolean.
                    DbInstance.AddInParameter(dbCmd, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(dbCmd, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DataTable result = DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectCustomerActiveStatisticsList(CustomerActiveStatisticsFilter filter, bool isTotal = false)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SalesRegisterReportCustomActive"))
                {
                    // Greater-than is the default sign. It stays in place for a null NumStyle, for
                    // 0, and for any value other than 1, 2 or 3.
                    string strNumStyle = ">";
                    // Example: NumStyle 1 gives "=", 2 gives "<", and 3 gives ">", the same as the
                    // default. A NumStyle of null or 7 also sends ">".
                    int numStyle = filter.NumStyle ?? 0;
                    if (numStyle != 0)
                    {
                        switch (numStyle)
                        {
                            case 1:
                                strNumStyle = "=";
                                break;
                            case 2:
                                strNumStyle = "<";
                                break;
                            case 3:
                                strNumStyle = ">";
                                break;
                        }
                    }

                    DbInstance.AddInParameter(dbCmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCmd, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(dbCmd, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    DbInstance.AddInParameter(dbCmd, "@chvCommonityName", DbType.String, filter.CommonityName);
                    DbInstance.AddInParameter(dbCmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dbCmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dbCmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dbCmd, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(dbCmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCmd, "@chvNumStyle", DbType.String, strNumStyle);
                    DbInstance.AddInParameter(dbCmd, "@chvSalesNum", DbType.String, filter.SalesNum);
                    DbInstance.AddInParameter(dbCmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "@flag", DbType.String, filter.Flag);
                    // The sort field comes from filter.Order, not from a SortField property as in
                    // the other report methods.
                    DbInstance.AddInParameter(dbCmd, "@chvSortField", DbType.String, filter.Order);
                    DbInstance.AddInParameter(dbCmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCmd, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCmd, "@calColTotal", DbType.Int32, isTotal);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the product statistics procedure spCRM_CommodityForSalesRegister with keyword,
        /// amount range, completion date range, classification, top-count and paging values from
        /// the filter.
        /// </summary>
        public DataTable SelectProductExchangeStatisticsList(ProductExchangeStatisticsFilter filter, bool isTotal = false)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_CommodityForSalesRegister"))
                {
                    DbInstance.AddInParameter(dbCmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCmd, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(dbCmd, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    // Here the classifications are declared as Int32, while the customer reports
                    // send theirs as strings, so these filter values must convert to integers.
                    DbInstance.AddInParameter(dbCmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCmd, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(dbCmd, "@intClassification3", DbType.Int32, filter.Classification3);
                    DbInstance.AddInParameter(dbCmd, "@CompleteStartDate", DbType.DateTime, filter.CompleteStartDate);
                    DbInstance.AddInParameter(dbCmd, "@CompleteEndDate", DbType.DateTime, filter.CompleteEndDate);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "@flag", DbType.String, filter.Flag);
                    DbInstance.AddInParameter(dbCmd, "@TopNo", DbType.Int32, filter.TopNo);
                    DbInstance.AddInParameter(dbCmd, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(dbCmd, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(dbCmd, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DataTable result = DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists sales registers linked to another business object through spCRM_CoObjectListTop.
        /// The main object's type and id form side A and the sales-register type forms side B, both
        /// converted with ToDBString.
        /// </summary>
        public DataTable SelectCoSalesRegisterList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(dbCmd, "@chvObjectA", DbType.String, mainObjectType.ToDBString());
                    DbInstance.AddInParameter(dbCmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(dbCmd, "@chvObjectB", DbType.String, CrmBizObjectType.CrmSalesRegister.ToDBString());
                    // maxCount, the logged-in user's TypeID, and the paging defaults of -1 and 30
                    // are sent as they are. The result therefore depends on who is signed in.
                    DbInstance.AddInParameter(dbCmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID); DbInstance.AddInParameter(dbCmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCmd, "@pageSize", DbType.Int32, pageSize);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the stored PayMoney of a register, or null when the column is NULL. A null
        /// typeid is bound as an empty string rather than as NULL.
        /// </summary>
        public decimal? SelectOldPayMoney(string typeid)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand("SELECT PayMoney FROM dbo.CRM_SalesRegister WHERE TypeID=@typeId"))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeid ?? string.Empty);
                    object objPayMoney = DbInstance.ExecuteScalar(dbCmd);
                    // Only DBNull maps to null. Any other scalar goes through Convert.ToDecimal,
                    // which turns a null reference into 0.
                    if (objPayMoney == DBNull.Value) return null;
                    else return Convert.ToDecimal(objPayMoney);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns every collection record of one register, newest first by createDate, each with
        /// its creator's employee name.
        /// </summary>
        public DataTable SelectReturnedMoneyLog(string salesRegisterTypeID)
        {
            try
            {
                // This is an inner join, so a record whose CreatorTypeID has no CRM_Employee row
                // is left out of the result.
                string strSql = "SELECT A.*,B.Name AS CreatorName FROM [CRM_SalesRegisterRecord] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) WHERE A.CoSaleRegisterTypeID = @CoSaleRegisterTypeID order by A.createDate desc";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "CoSaleRegisterTypeID", DbType.String, salesRegisterTypeID.ReplaceSqlInjectChar());
                    DataTable resultTable = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return resultTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one collection record by its integer ID, in the same shape and with the same
        /// inner join as the overload above. The table is empty when the ID is unknown.
        /// </summary>
        public DataTable SelectReturnedMoneyLog(int id)
        {
            try
            {
                string strSql = "SELECT A.*,B.Name AS CreatorName FROM [CRM_SalesRegisterRecord] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) WHERE A.ID = @ID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The integer id is declared as a string parameter and compared with the ID
                    // column on the server.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.String, id);
                    DataTable resultTable = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return resultTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Adds a collection record for a register and, unless byAddRegister is set, updates the
        /// register totals in the same batch. The record's creator is always the current user, not
        /// a value from moneyLogInfo.
        /// </summary>
        public void InsertGatherMoney(GatherMoneyLogInfo moneyLogInfo, bool salesRegisterIsAudit, bool byAddRegister = false)
        {
            try
            {
                string strSql = "";
                // When salesRegisterIsAudit is true, the record starts unaudited and only PayMoney
                // rises. ArMoney waits for GatherMoneyAudit. When it is false, the record is
                // stored as audited and ArMoney drops at once.
                if (salesRegisterIsAudit)
                {
                    // Example: PayMoney 100, ArMoney 400, amount 50 gives PayMoney 150 and ArMoney
                    // 400, with a record at IsAudit 0. A later GatherMoneyAudit(true, id, key, 50)
                    // brings ArMoney to 350. With byAddRegister the {0} slot is empty and only the
                    // insert runs.
                    strSql = string.Format(@"INSERT INTO [CRM_SalesRegisterRecord]([CoSaleRegisterTypeID],[CreatorTypeID],[Description],[nGetMoney],[IsAudit]) VALUES(@CoSaleRegisterTypeID,@CreatorTypeID,@Description,@nGetMoney,0);
                               {0}
                                ", byAddRegister ? "" : "UPDATE [CRM_SalesRegister] SET [PayMoney]=[PayMoney] + @nGetMoney WHERE [TypeID] = @CoSaleRegisterTypeID");
                }
                else
                {
                    // Same example on this branch: PayMoney 150, ArMoney 350 and a record at
                    // IsAudit 1 at once. DeleteGatherMoney only removes unaudited records, so it
                    // will not undo a record added this way.
                    strSql = string.Format(@"INSERT INTO [CRM_SalesRegisterRecord]([CoSaleRegisterTypeID],[CreatorTypeID],[Description],[nGetMoney],[IsAudit]) VALUES(@CoSaleRegisterTypeID,@CreatorTypeID,@Description,@nGetMoney,1);
                               {0}
                            ", byAddRegister ? "" : "UPDATE [CRM_SalesRegister] SET [PayMoney]=[PayMoney] + @nGetMoney,[ArMoney] = [ArMoney] - @nGetMoney WHERE [TypeID] = @CoSaleRegisterTypeID");
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoSaleRegisterTypeID", DbType.String, moneyLogInfo.CoSaleRegisterTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, moneyLogInfo.Description.ReplaceSqlInjectChar());
                    // The amount is sent as Double, and the same @nGetMoney value feeds both the
                    // insert and the total updates.
                    DbInstance.AddInParameter(dbCommand, "@nGetMoney", DbType.Double, moneyLogInfo.nGetMoney);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Brings a register's collection records in line with a changed first payment. An amount
        /// above 0 overwrites nGetMoney on every record of the register. A null amount, 0 or a
        /// negative amount deletes them all. Register totals are not touched. CanEditPayMoney
        /// allows edits only while a register has no record or one unaudited record, which is the
        /// case this overwrite assumes.
        /// </summary>
        public void UpdateFirstGatherMoney(string typeId, decimal? money)
        {
            try
            {
                // ISNULL makes a null amount count as 0, so null follows the delete branch,
                // exactly like 0.
                string strSql = @" 
                            IF ISNULL(@nGetMoney,0)>0
                            BEGIN
                                UPDATE  dbo.CRM_SalesRegisterRecord
                                SET     nGetMoney = @nGetMoney
                                WHERE   CoSaleRegisterTypeID = @CoSaleRegisterTypeID
                                
                            END
                            ELSE 
                            DELETE dbo.CRM_SalesRegisterRecord WHERE CoSaleRegisterTypeID = @CoSaleRegisterTypeID;
                        ";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@CoSaleRegisterTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@nGetMoney", DbType.Decimal, money);
                    DbInstance.ExecuteNonQuery(dbCmd).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the register has at least one collection record. A null typeId is
        /// bound as an empty string.
        /// </summary>
        public bool ExistGatherMoney(string typeId)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand("SELECT TOP 1 1 FROM dbo.CRM_SalesRegisterRecord WHERE CoSaleRegisterTypeID = @typeId"))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId ?? string.Empty);
                    object obj = DbInstance.ExecuteScalar(dbCmd);
                    // Both checks are needed: the query returns a single constant 1 when a row
                    // exists, and no value at all when none does.
                    return obj != DBNull.Value && obj != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Moves a collection record into or out of the audited state and adjusts the register's
        /// ArMoney by the amount the caller passes. That amount is not read from the record, so
        /// callers must send the record's own nGetMoney.
        /// </summary>
        public void GatherMoneyAudit(bool audit, int id, string salesRegisterID, double money)
        {
            try
            {
                string strSql = "";
                if (audit)
                {
                    // The subtraction only runs while ArMoney is above 0, checked before
                    // subtracting. Example: ArMoney 30 and money 50 gives -20, while ArMoney 0
                    // stays 0. The record is marked audited either way.
                    strSql = @"Update CRM_SalesRegisterRecord set IsAudit=1 WHERE ID = @ID;
                               Update CRM_SalesRegister SET  ArMoney=ArMoney-@money WHERE TypeID=@TypeID AND ArMoney>0";
                }
                else
                {
                    // Adds the amount back only when the record was still marked audited.
                    strSql = @"Update CRM_SalesRegisterRecord set IsAudit=0 WHERE ID = @ID AND IsAudit=1;
                               IF @@ROWCOUNT>0
                               Update CRM_SalesRegister set ArMoney=ArMoney+@money where TypeID=@TypeID";
                }
                // @@ROWCOUNT in the un-audit branch reads the count of the UPDATE right before it,
                // so no statement may be inserted between those two lines.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesRegisterID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@money", DbType.Double, money);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes one collection record only if it is still unaudited. In that case it first
        /// subtracts the record's amount from the register's PayMoney. An audited or unknown id
        /// matches nothing and the method returns without error.
        /// </summary>
        public void DeleteGatherMoney(int id)
        {
            try
            {
                // Example: an unaudited record of 50 on a register with PayMoney 150 leaves
                // PayMoney 100 and removes the record. ArMoney is left alone, matching the
                // unaudited insert path, which never lowered it. The id is an int, so formatting
                // it into the text yields only digits.
                string strSql = string.Format(@"
                                    IF EXISTS(SELECT 1 FROM CRM_SalesRegisterRecord WHERE ID={0} AND IsAudit=0)
                                    BEGIN
                                        DECLARE @nGetMoney NUMERIC(18,4);
                                        DECLARE @MasterID VARCHAR(30);
                                        SELECT @nGetMoney=nGetMoney,@MasterID=CoSaleRegisterTypeID FROM dbo.CRM_SalesRegisterRecord  WHERE ID={0};
                                        UPDATE dbo.CRM_SalesRegister SET PayMoney=PayMoney-@nGetMoney WHERE TypeID=@MasterID;
                                        DELETE CRM_SalesRegisterRecord WHERE ID={0};
                                    END
                                    
                                    ", id);
                DbInstance.ExecuteNonQuery(CommandType.Text, strSql);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the commodity detail report for one product, employee and date range. The dates are
        /// sent as text, so their format is parsed by the procedure.
        /// </summary>
        public DataTable SelectProductDetails(string productTypeId, string employeeTypeId, string startDate, string endDate)
        {
            try
            {

                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SalesRegisterReportCustomCommodity"))
                {
                    DbInstance.AddInParameter(dbCmd, "chvTypeID", DbType.String, productTypeId);
                    DbInstance.AddInParameter(dbCmd, "startDate", DbType.String, startDate);
                    DbInstance.AddInParameter(dbCmd, "endDate", DbType.String, endDate);
                    DbInstance.AddInParameter(dbCmd, "chvEmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the per-customer sales list report. The first argument is the employee and the
        /// second the customer TypeID, the reverse of how SelectProductDetails orders its id and
        /// employee, so callers must take care.
        /// </summary>
        public DataTable SelecetCustomerDetails(string employeeTypeId, string typeID, string startDate, string endDate)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SalesRegisterReportCustomSalesList"))
                {
                    DbInstance.AddInParameter(dbCmd, "chvInterunitTypeID", DbType.String, typeID);
                    DbInstance.AddInParameter(dbCmd, "startDate", DbType.String, startDate);
                    DbInstance.AddInParameter(dbCmd, "endDate", DbType.String, endDate);
                    DbInstance.AddInParameter(dbCmd, "chvEmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the total Qty of CRM_SalesCoCommodity rows tied to a register with CoType 2.
        /// </summary>
        public decimal SelectProductQTY(string TypeID)
        {
            try
            {
                // ISNULL turns the NULL that SUM gives over no rows into 0, so a register with no
                // such rows returns 0 instead of failing the conversion below.
                string strSql = @"SELECT isnull(SUM(Qty),0) as Qty  From  CRM_SalesCoCommodity WHERE CoSalesTypeID=@CoSalesTypeID and CoType=2 ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "CoSalesTypeID", DbType.String, TypeID);
                    decimal ret = Convert.ToDecimal(DbInstance.ExecuteScalar(dbCommand));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Loads every matching register through spCRM_SalesRegisterListForExport, then cuts out
        /// one page in memory. totalCount reports the full row count before slicing. pageIndex
        /// counts from 1, and returnCount caps the last zero-based row index kept.
        /// </summary>
        public DataTable SelectSalesLogListForExport(ExchangeLogListFilter search, int pageIndex, int pageSize, int returnCount, out int totalCount)
        {
            try
            {
                // The 22 filter values are passed by position with no parameter names, so their
                // order must follow the procedure's parameter list exactly. Unlike GetList, no
                // paging or total flag is sent.
                DataTable dtSource = DbInstance.ExecuteDataSet("spCRM_SalesRegisterListForExport",
                    search.Keywords, search.LowerSum, search.UpperSum, search.CommonityName, search.Buyer,
                    search.Seller, search.CompanyName, search.Creator, search.Department, search.DateLowerLimit,
                    search.DateUpperLimit, search.EmployeeTypeID,
                    search.InterunitStyle, search.InterunitClassification1,
                    search.InterunitClassification2,
                    search.InterunitClassification3,
                    search.InterunitClassification4,
                    search.InterunitExpField1,
                    search.InterunitExpField2,
                    search.InterunitExpField3, search.IsComplete, search.SortField).Tables[0];
                // A returnCount of 0 means no cap.
                if (returnCount == 0)
                {
                    returnCount = Int32.MaxValue;
                }
                // An out parameter must be set on every return path, so it is cleared before the
                // branch that may skip counting.
                totalCount = 0;
                if (ChkDataTableHasRow(dtSource))
                {
                    int rowCount = totalCount = dtSource.Rows.Count;

                    // Example: pageSize 20 and pageIndex 3 give skipCount 40 and maxIndex 59, the
                    // zero-based rows 40 to 59. A pageIndex of 0 gives a negative maxIndex and an
                    // empty page.
                    int skipCount = pageSize * (pageIndex - 1);

                    int maxIndex = pageSize * pageIndex - 1;

                    // A smaller returnCount caps the end of the slice at that index. With the
                    // numbers above and returnCount 50, rows 40 to 50 are kept. With returnCount
                    // 0, which became Int32.MaxValue, the page is kept whole.
                    if (maxIndex > returnCount)
                    {
                        maxIndex = returnCount;
                    }

                    // Clone copies the columns without rows, so the page keeps the source schema
                    // and ImportRow can copy rows into it.
                    DataTable dtTarget = dtSource.Clone();
                    for (int i = 0; i < rowCount; i++)
                    {
                        if (i >= skipCount && i <= maxIndex)
                        {
                            dtTarget.ImportRow(dtSource.Rows[i]);
                        }
                        else if (i > maxIndex)
                        {
                            // Rows are read in order, so once the window is passed the rest can be
                            // skipped.
                            break;
                        }
                    }
                    return dtTarget;
                }
                // Reached only when ChkDataTableHasRow finds no rows; the source table is returned
                // as it is and totalCount stays 0.
                return dtSource;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the BuyerTypeID of a register as text, the key of the buyer interunit.
        /// </summary>
        public string getSaleRegisterInterunit(string TypeId)
        {
            string sql = @"SELECT BuyerTypeID FROM [CRM_SalesRegister] WHERE [TypeID]=@TypeId";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "TypeId", DbType.String, TypeId);
                    string val = DbInstance.ExecuteScalar(dbCmd).ToString();
                    return val;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Counts every row of CRM_SalesRegister, with no filter and no paging.
        /// </summary>
        public int SelectSalesRegisterRecordTotal()
        {
            try
            {
                string strSql = "select count(*) from CRM_SalesRegister";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    int count = Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                    return count;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Decides whether a register's paid amount may still be edited. The answer is true with no
        /// collection records, true with exactly one record that is unaudited (a NULL IsAudit
        /// counts as unaudited), and false with one audited record or with two or more. Example:
        /// one record at IsAudit 0 gives true, and two records of any state give false.
        /// </summary>
        public bool CanEditPayMoney(string typeid)
        {
            try
            {
                // @RES is not declared in the batch, because the output parameter added below
                // supplies it. Renaming either side breaks the statement.
                string strSql = @"
                                DECLARE @Amount INT;
                                SELECT @Amount=COUNT(1)
                                FROM    [CRM_SalesRegisterRecord] 
                                WHERE   CoSaleRegisterTypeID = @TypeID;

                                IF @Amount=0
	                                SET @RES=1;
                                ELSE IF @Amount=1
	                                SELECT @RES=(CASE ISNULL(IsAudit,0) WHEN 0 THEN 1 ELSE 0 END) FROM [CRM_SalesRegisterRecord] WHERE CoSaleRegisterTypeID=@TypeID
                                ELSE
	                                SET @RES=0;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeid);
                    DbInstance.AddOutParameter(dbCommand, "@RES", DbType.Boolean, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The output value is only filled after ExecuteNonQuery has run, and
                    // Convert.ToBoolean turns it into the result.
                    object obj = DbInstance.GetParameterValue(dbCommand, "@RES");
                    return Convert.ToBoolean(obj);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + dbEx.ToString());
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }
    }
}
