/*
 * Reads and writes sales registers (CRM_SalesRegister), the collection rows attached to them in
 * CRM_Gather and their dated entries in CRM_SalesRegisterCoDate, and runs several sales statistics
 * reports, all through the inherited DbInstance. List and report methods copy a filter object's
 * fields into stored procedure parameters and return the first result table. Single-record reads,
 * updates and deletes use inline parameterised SQL batches. The collection methods form one cycle:
 * InsertGatherMoney adds a row and adjusts the register's PayMoney and ArMoney, GatherMoneyAudit
 * moves ArMoney as a row is audited or un-audited, and DeleteGatherMoney reverses PayMoney for
 * unaudited rows only. Every method funnels errors the same way: a CrmCustomException passes
 * through, and anything else is logged and rethrown as a ProgramException carrying the message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// Data-access class for sales registers and their collections. Every query goes through
    /// DbInstance, inherited from CrmDalBase. Commands are created per call, so methods share no
    /// state beyond that database object and can be called in any order.
    /// </summary>
    public class SalesLogManagerDAL: CrmDalBase
    {
        /// <summary>
        /// 将某回款记录修改为是经过银行对账确认的。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isOK"></param>
        public void UpdateSalesRegisterState(string id,bool isOK=true)
        {
            // The catch chain below repeats in each method. A CrmCustomException is rethrown
            // unchanged with its type and stack intact. A DbException is logged with the
            // data-access message plus the full exception text, then replaced by a
            // ProgramException holding only ex.Message. Any other exception gets the same
            // treatment under the unknown-error message. The CrmCustomException clause has to stay
            // ahead of catch (Exception), or it could never be reached. SelectTotalAndQtyByTypeId
            // omits the DbException step.
            try
            {
                // Targets one dated entry by its own ID, not by the owning register, so only that
                // single row changes. isOK defaults to true; passing false marks the entry
                // unconfirmed and still restamps HandleDate.
                string strSql = @"update CRM_SalesRegisterCoDate set IsOk=@IsOk,HandleDate=@HandleDate where ID=@ID";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "@IsOk", DbType.Boolean, isOK);
                    // DateTime.Today is the local date at midnight. Two confirmations on the same
                    // day therefore store the same HandleDate, and the time of day is not
                    // recorded.
                    DbInstance.AddInParameter(comm, "@HandleDate", DbType.DateTime, System.DateTime.Today);
                    DbInstance.AddInParameter(comm, "@ID", DbType.String, id);
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                // The log entry is the category message followed by the exception's full text on a
                // new line. That log entry is the only place the stack trace and inner details
                // survive; callers see just the message.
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
        /// 往来单位为内部组织时，根据登陆人类型获取销售费用清单
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="currentUser">登陆人类型</param>
        /// <returns></returns>
        public DataTable GetCoList(ExchangeLogListFilter search, int pageIndex, int pageSize,string currentUser)
        {
            try
            {
                // Lists records whose counterpart is an internal organisation. The procedure
                // receives both sides of the exchange with their type IDs, the department, the
                // date window and the caller's employee type, and returns one page.
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_CoSalesRegisterList"))
                {
                    // Blank or whitespace-only keywords are sent as an empty string rather than
                    // null. Otherwise the text first passes through ReplaceSqlInjectChar before
                    // binding. The other keyword-taking list and report methods below repeat this
                    // rule.
                    DbInstance.AddInParameter(comm, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(search.Keywords) ? string.Empty : search.Keywords.ReplaceSqlInjectChar());
                    // The employee-type parameter comes from currentUser, not from
                    // search.EmployeeTypeID, so the filter's own employee field has no effect on
                    // this list.
                    DbInstance.AddInParameter(comm, "@chvEmployeeTypeID", DbType.String, currentUser);
                    DbInstance.AddInParameter(comm, "@ObjectA", DbType.String, search.ObjectA.ToString());
                    DbInstance.AddInParameter(comm, "@ObjectATypeID", DbType.String, search.ObjectATypeID);
                    // ObjectA is converted with ToString directly. The optional ObjectB becomes an
                    // empty string when it has no value, so a null ObjectB sends "" to the
                    // procedure.
                    DbInstance.AddInParameter(comm, "@ObjectB", DbType.String, search.ObjectB.HasValue ? search.ObjectB.Value.ToString() : "");
                    DbInstance.AddInParameter(comm, "@ObjectBTypeID", DbType.String, search.ObjectBTypeID);
                    DbInstance.AddInParameter(comm, "@chvDepartment", DbType.String, search.Department);
                    DbInstance.AddInParameter(comm, "@dtmDateLowerLimit", DbType.DateTime, search.DateLowerLimit);
                    DbInstance.AddInParameter(comm, "@dtmDateUpperLimit", DbType.DateTime, search.DateUpperLimit);
                    // pageIndex and pageSize go straight to the procedure, which does the paging.
                    // This differs from SelectSalesLogListForExport, which fetches everything and
                    // pages in memory.
                    DbInstance.AddInParameter(comm, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(comm, "@intPageSize", DbType.Int32, pageSize);
                    // Only the first result table is returned; any further result sets the
                    // procedure produces are dropped here.
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 销售回款列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="calColTotal"></param>
        /// <returns></returns>
        public DataTable GetList(ExchangeLogListFilter search, int pageIndex, int pageSize, bool calColTotal)
        {
            try
            {
                // Main register list. Every filter field goes to spCRM_SalesRegisterList, paging
                // happens inside the procedure, and calColTotal is forwarded as a Boolean for the
                // procedure to act on.
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_SalesRegisterList"))
                {
                    DbInstance.AddInParameter(comm, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(search.Keywords) ? string.Empty : search.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@numLowerSum", DbType.Decimal, search.LowerSum);
                    DbInstance.AddInParameter(comm, "@numUpperSum", DbType.Decimal, search.UpperSum);
                    DbInstance.AddInParameter(comm, "@chvCommonityName", DbType.String, search.CommonityName);
                    DbInstance.AddInParameter(comm, "@chvBuyer", DbType.String, search.Buyer);
                    DbInstance.AddInParameter(comm, "@chvSeller", DbType.String, search.Seller);
                    DbInstance.AddInParameter(comm, "@chvCompanyName", DbType.String, search.CompanyName);
                    DbInstance.AddInParameter(comm, "@chvCreator", DbType.String, search.Creator);
                    DbInstance.AddInParameter(comm, "@chvDepartment", DbType.String, search.Department);
                    DbInstance.AddInParameter(comm, "@dtmDateLowerLimit", DbType.DateTime, search.DateLowerLimit);
                    DbInstance.AddInParameter(comm, "@dtmDateUpperLimit", DbType.DateTime, search.DateUpperLimit);
                    // Unlike GetCoList, the employee scope here is taken from
                    // search.EmployeeTypeID.
                    DbInstance.AddInParameter(comm, "@chvEmployeeTypeID", DbType.String, search.EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@interunitStyle", DbType.String, search.InterunitStyle);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification1", DbType.String, search.InterunitClassification1);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification2", DbType.String, search.InterunitClassification2);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification3", DbType.String, search.InterunitClassification3);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification4", DbType.String, search.InterunitClassification4);
                    DbInstance.AddInParameter(comm, "@InterunitExpField1", DbType.String, search.InterunitExpField1);
                    DbInstance.AddInParameter(comm, "@InterunitExpField2", DbType.String, search.InterunitExpField2);
                    DbInstance.AddInParameter(comm, "@InterunitExpField3", DbType.String, search.InterunitExpField3);
                    DbInstance.AddInParameter(comm, "@ProductStyle", DbType.String, search.ProductStyle);
                    DbInstance.AddInParameter(comm, "@chvIsComplete", DbType.Int32, search.IsComplete);
                    DbInstance.AddInParameter(comm, "@chvSortField", DbType.String, search.SortField);
                    // The handler filter comes from search.HandlerTypeId. Each parameter name must
                    // match the one spCRM_SalesRegisterList declares, because stored-procedure
                    // parameters bind by name.
                    DbInstance.AddInParameter(comm, "@handlerTypeID", DbType.String, search.HandlerTypeId);
                    DbInstance.AddInParameter(comm, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(comm, "@intPageSize", DbType.Int32, pageSize);
                    // The total flag travels as DbType.Boolean here. The statistics reports below
                    // declare their equivalent flag as DbType.Int32.
                    DbInstance.AddInParameter(comm, "@calColTotal", DbType.Boolean, calColTotal);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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

        //获取当前公司名称
        public string GetCommpanyName()
        {
            try
            {
                // Reads the single CompanyName entry from CRM_SystemParameter. If no such row
                // exists, ExecuteScalar yields null and the ToString call throws; the general
                // catch then logs an unknown error and rethrows a ProgramException. A stored NULL
                // comes back as DBNull, whose ToString is an empty string.
                return (this.DbInstance.ExecuteScalar(CommandType.Text, "Select Value From [CRM_SystemParameter] WHERE Parameter = 'CompanyName'")).ToString();
            }
            catch (CrmCustomException) { throw; }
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
        /// Loads everything needed to show one register as a DataSet of three tables, in statement
        /// order. Table 0 is the register row with seller, buyer, creator, editor, linkman,
        /// handler, department and replacement names resolved through LEFT JOINs; a missing
        /// reference gives a NULL name, not a dropped row. Table 1 holds the register's
        /// CRM_SalesRegisterCoDate rows with datetype 1, and table 2 those with datetype 2. Callers
        /// read the tables by position, so reordering the statements changes what each index means.
        /// </summary>
        public DataSet GetDetailBy(string typeId)
        {
            try
            {
                string strSql = @"SELECT a.*,c.[Name] AS [SellerName],d.[Name] AS [BuyerName],e.[Name] AS [Creator],f.[Name] as [LinkmanName] ,g.name as [CreatorName],ed.Name as EditorName,h.name as handlerName,dept.Name as DepartmentName ,rm.Name AS ReplacementName
				                                 FROM [CRM_SalesRegister] AS a								
				                                 LEFT JOIN [CRM_InterUnit] AS c ON a.[SellerTypeID] = c.[TypeID]
				                                 LEFT JOIN [CRM_InterUnit] AS d ON a.[BuyerTypeID] = d.[TypeID]
				                                 LEFT JOIN [CRM_Employee] AS e ON a.[CreatorTypeID] = e.[TypeID]
                                                 LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
				                                 LEFT JOIN [CRM_Linkman] AS f ON a.[LinkmanTypeId] = f.[TypeID]
                                                 LEFT JOIN [CRM_EMPLOYEE] as g on g.typeId=a.[CreatorTypeId]
                                                 LEFT JOIN [CRM_Employee] AS h ON a.[HandlerTypeID] = h.TypeID
                                                 LEFT JOIN CRM_Department as dept ON a.Department = dept.TypeID
                                                 LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
				                                 WHERE a.TypeID = @typeId
                                                Select * from Crm_SalesRegisterCoDate where RegisterTypeID =@typeId  and datetype =1 
                                                Select * from Crm_SalesRegisterCoDate where RegisterTypeID =@typeId  and datetype =2 
                                                ";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // One @typeId feeds all three statements, so the tables always describe the
                    // same register. An unknown id yields three empty tables rather than an error.
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Builds one flat row for exporting a register. Buyer contact details and its
        /// classification names come through vwCRM_Interunit, along with creator, handler, linkman,
        /// department and virtual profit.
        /// </summary>
        public DataTable SelectEntityExportBy(string typeId)
        {
            try
            {
                #region 获取销售出库信息的SQL语句(包含买方、账面成本、卖方以及制单人等)
                // Seller falls back to the literal '本公司' when the seller lookup finds no
                // interunit. AuditPayMoney and NotAuditPayMoney sum this register's sales-record
                // collection rows with IsAudit 1 and 0 respectively. Each sum is NULL, not 0, when
                // no such rows exist, whereas VirtualProfit is wrapped in ISNULL and defaults to
                // 0.
                string strSql = @"SELECT d.name as BuyerName,d.telephone as BuyerTel,d.Email as BuyerEmail,d.fax as BuyerFax, d.Field1 as BuyerAddress,
                    d.Field5 as BuyerPostCode, i.name as BuyerHy,f.name as BuyerDq,
                    a.DeliveryDate,a.GetMoneyDate,a.Description,a.Subject, a.[TypeID],SumMoney=a.[Sum],a.[PayMoney],a.[ArMoney],a.[SellingDate],a.[CreatorTypeID],a.CreateDate,isNull(c.[Name],'本公司') AS [Seller],d.[Name] AS [Buyer],e.[Name] AS [Creator]    
                    ,Linkman=o.Name,Job=a.Field3,OfficePhone=a.Field4,MobilePhone=a.Field5,a.LinkmanTypeId,isnull(p.name ,'') as DepartmentName,   ISNULL( k.VirtualProfit,0) as VirtualProfit,
                    AuditPayMoney=(select sum(nGetMoney) from CRM_Gather where CoSaleRegisterTypeID=a.TypeID and GatherType=@GatherType and IsAudit=1),x.name as  HanlerName ,
                    NotAuditPayMoney=(select sum(nGetMoney) from CRM_Gather where CoSaleRegisterTypeID=a.TypeID and GatherType=@GatherType and IsAudit=0)    
                    FROM [CRM_SalesRegister] AS a    
                    LEFT JOIN [CRM_InterUnit] AS c ON a.[SellerTypeID] = c.[TypeID]    
                    LEFT JOIN [CRM_department] AS p ON a.[department] = p.[TypeID]    
                    LEFT JOIN [vwCRM_Interunit] AS d ON a.[BuyerTypeID] = d.[TypeID]    
                    LEFT JOIN [vwcrm_VirtualProfitSalesRegister] AS k ON a.[TypeID] = k.[CoSalesTypeID]   
                    LEFT JOIN [CRM_LinkMan] AS o ON a.linkmanTypeId=o.TypeId 
                    LEFT JOIN [CRM_InterunitClassification3] AS f ON d.[Classification3] = f.[ID]
                    LEFT JOIN [CRM_InterunitClassification2]AS i ON d.[Classification2] = i.[ID]
                    LEFT JOIN [CRM_Employee] AS e ON a.[CreatorTypeID] = e.[TypeID]  
                    LEFT JOIN [CRM_Employee] AS x ON a.[HandlerTypeID] = x.TypeID
                    WHERE  a.typeId =@typeId";
                #endregion

                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId.ReplaceSqlInjectChar());
                    // GatherType.SalesRecord is cast to its integer code. Both subqueries then sum
                    // only collection rows of that type, and rows of any other gather type stay
                    // out of the totals.
                    DbInstance.AddInParameter(comm, "@GatherType", DbType.Int32, (int)GatherType.SalesRecord);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 根据typeid获取往来单位名称
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public string GetCoInterunitName(string typeId)
        {
            try
            {
                string strSql = "SELECT Name from CRM_Interunit where TypeID=@typeId";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId);
                    // An unknown typeId makes ExecuteScalar return null, and the ToString call
                    // then throws. That surfaces as a ProgramException from the general catch, not
                    // as an empty name.
                    return (this.DbInstance.ExecuteScalar(comm)).ToString();
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 更新出货时间。
        /// </summary>
        /// <param name="deliveryDate"></param>
        /// <param name="typeId"></param>
        public void UpdateDeliveryDate(string deliveryDate,string linkManTypeID, string typeId)
        {
            try
            {
                // Sets delivery date and linkman in one statement. A caller that wants to change
                // only one of them still has to pass the current value of the other.
                string strSql = "UPDATE CRM_SalesRegister SET DeliveryDate = @deliveryDate,LinkManTypeID=@linkManTypeID WHERE TypeID =@typeId";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The date is sent as text, so any conversion the DeliveryDate column needs
                    // happens on the server and the string's format matters.
                    DbInstance.AddInParameter(comm, "@deliveryDate", DbType.String, deliveryDate);
                    DbInstance.AddInParameter(comm, "@linkManTypeID", DbType.String, linkManTypeID);
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId);
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Same pattern for GetMoneyDate: the value arrives as a string, and only that one column
        /// of the matching register changes.
        /// </summary>
        public void UpdateGetMoneyDate(string getMoneyDate, string typeId)
        {
            try
            {
                string strSql = "UPDATE CRM_SalesRegister SET GetMoneyDate =@getMoneyDate WHERE TypeID = @typeId";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "@getMoneyDate", DbType.String, getMoneyDate);
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId);
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 创建销售出库
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertModel(ExchangeLogInfo model)
        {
            try
            {
                string TypeId="";
                // Creation goes through spCRM_SalesRegisterAdd, which produces the new TypeID
                // itself. The method returns that key from the output parameter, not anything from
                // model.TypeID.
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_SalesRegisterAdd"))
                {
                    // The output parameter reserves 30 characters for the TypeID the procedure
                    // hands back.
                    DbInstance.AddOutParameter(comm, "@chvTypeID", DbType.String, 30);
                    // The seller type ID is always sent empty instead of being taken from the
                    // model. Buyer, linkman, amounts, selling date, department scope, description
                    // and the five Field slots come straight from model.
                    DbInstance.AddInParameter(comm, "@chvSellerTypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(comm, "@chvBuyerTypeID", DbType.String, model.BuyerTypeID);
                    DbInstance.AddInParameter(comm, "@chvLinkman", DbType.String, model.LinkManTypeID);
                    DbInstance.AddInParameter(comm, "@chvType", DbType.String, model.Type);
                    DbInstance.AddInParameter(comm, "@numSum", DbType.Decimal, model.Sum);
                    DbInstance.AddInParameter(comm, "@numPayMoney", DbType.String, model.PayMoney);
                    DbInstance.AddInParameter(comm, "@numArMoney", DbType.Decimal, model.ArMoney);
                    DbInstance.AddInParameter(comm, "@dtmSellingDate", DbType.DateTime, model.SellingDate);
                    DbInstance.AddInParameter(comm, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(comm, "@chvDepartment", DbType.String, model.Department);
                    DbInstance.AddInParameter(comm, "@intDepartmentRange", DbType.Int32, model.DepartmentRange);
                    DbInstance.AddInParameter(comm, "@chvDescription", DbType.String, model.Description);
                    DbInstance.AddInParameter(comm, "@chvField1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(comm, "@chvField2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(comm, "@chvField3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(comm, "@chvField4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(comm, "@chvField5", DbType.String, model.Field5);
                    DbInstance.AddInParameter(comm, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(comm, "@HandlerTypeID", DbType.String, model.HandlerTypeID);

                    DbInstance.ExecuteNonQuery(comm);
                    
                    // Output parameter values are filled in only once the procedure has executed,
                    // so this read must come after ExecuteNonQuery. If execution throws, the
                    // method never reaches the return and the catch chain takes over.
                    TypeId = DbInstance.GetParameterValue(comm, "chvTypeID").ToString();
                }
                return TypeId;
            }
            catch (CrmCustomException) { throw; }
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
        /// 修改销售出库
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="model"></param>
        public void UpdateModel(string userTypeId,ExchangeLogInfo model)
        {
            try
            {
                // Edits the register identified by model.TypeID through spCRM_SalesRegisterEdit.
                // Unlike the add call, no creator is sent; the caller's userTypeId goes in as
                // EditorTypeID. The linkman parameter is named @chvLinkmanTypeID here but
                // @chvLinkman in InsertModel, so each name has to match its own procedure.
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_SalesRegisterEdit"))
                {
                    DbInstance.AddInParameter(comm, "@chvTypeID", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(comm, "@chvSellerTypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(comm, "@chvBuyerTypeID", DbType.String, model.BuyerTypeID);
                    DbInstance.AddInParameter(comm, "@chvLinkmanTypeID", DbType.String, model.LinkManTypeID);
                    DbInstance.AddInParameter(comm, "@chvType", DbType.String, model.Type);
                    DbInstance.AddInParameter(comm, "@numSum", DbType.Decimal, model.Sum);
                    DbInstance.AddInParameter(comm, "@numPayMoney", DbType.String, model.PayMoney);
                    DbInstance.AddInParameter(comm, "@numArMoney", DbType.Decimal, model.ArMoney);
                    DbInstance.AddInParameter(comm, "@dtmSellingDate", DbType.DateTime, model.SellingDate);
                    DbInstance.AddInParameter(comm, "@chvDepartment", DbType.String, model.Department);
                    DbInstance.AddInParameter(comm, "@intDepartmentRange", DbType.Int32, model.DepartmentRange);
                    DbInstance.AddInParameter(comm, "@chvDescription", DbType.String, model.Description);
                    DbInstance.AddInParameter(comm, "@chvField1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(comm, "@chvField2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(comm, "@chvField3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(comm, "@chvField4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(comm, "@chvField5", DbType.String, model.Field5);
                    DbInstance.AddInParameter(comm, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(comm, "@EditorTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(comm, "@HandlerTypeID", DbType.String, model.HandlerTypeID);
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 删除销售出库
        /// </summary>
        /// <param name="typeId"></param>
        public void Delete(string typeId)
        {
            try
            {
                // Runs three deletes that share one @typeId: custom-table links tagged
                // 'SaleRegister', the register row itself, and its sales-record collection rows.
                // Messages and sales-task references are not touched; DeleteOther handles those.
                string strSql = @"DELETE FROM CRM_CustomTableCoObject WHERE CoObject = 'SaleRegister' And CoObjectTypeID =@typeId
                    DELETE FROM [CRM_SalesRegister] WHERE [TypeID]=@typeId
                    DELETE FROM [CRM_Gather] WHERE [CoSaleRegisterTypeID]=@typeId and GatherType=@GatherType";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId);
                    // The GatherType filter restricts the CRM_Gather delete to sales-record rows,
                    // so collection rows of other types that happen to share the key are kept.
                    DbInstance.AddInParameter(comm, "@GatherType", DbType.Int32, (int)GatherType.SalesRecord);
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 删除销售订单与销售出库相关一切信息
        /// </summary>
        /// <param name="typeId"></param>
        public void DeleteOther(string typeId)
        {
            try
            {
                // Clears what points at a register without deleting the register itself. Any
                // CRM_SalesTask whose Field2 holds this TypeID has it blanked to an empty string.
                // The register's sales-record collection rows are deleted, and unread-message rows
                // and then messages with source 'SalesRegister' are removed. If Delete already
                // ran, the CRM_Gather step simply finds nothing.
                string strSql = @"UPDATE CRM_SalesTask SET Field2 = '' WHERE Field2 =@typeId
                    DELETE FROM [CRM_Gather] WHERE [CoSaleRegisterTypeID] =@typeId and GatherType=@GatherType
                    DELETE FROM CRM_MessageNoRead WHERE Source = 'SalesRegister' AND SourceTypeID =@typeId
                    DELETE FROM CRM_Message WHERE Source = 'SalesRegister' AND SourceTypeID =@typeId";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(comm, "@GatherType", DbType.Int32, (int)GatherType.SalesRecord);
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取客户销售排行榜
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="isTotal"></param>
        /// <returns></returns>
        public DataTable SelectCustomerSaleStatisticsList(CustomerSaleStatisticsFilter filter, bool isTotal)
        {
            try
            {
                // The contract flag swaps the procedure but not the parameter list.
                // spCRM_ContractCustomSales therefore has to declare every parameter added below,
                // exactly as the sales-register ranking procedure does.
                string proc = "spCRM_SalesRegisterReportCustomSales";
                if (filter.IsContract)
                {
                    proc = "spCRM_ContractCustomSales";
                }
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand(proc))
                {
                    DbInstance.AddInParameter(comm, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(comm, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    DbInstance.AddInParameter(comm, "@chvCommonityName", DbType.String, filter.CommonityName);
                    DbInstance.AddInParameter(comm, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(comm, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(comm, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(comm, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(comm, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(comm, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(comm, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(comm, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(comm, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(comm, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@flag", DbType.String, filter.Flag);
                    // TopNo limits the ranking, while pageSize and pageIndex page the result. Both
                    // are always sent, and the procedure decides how they combine.
                    DbInstance.AddInParameter(comm, "@TopNo", DbType.Int32, filter.TopNo);
                    DbInstance.AddInParameter(comm, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(comm, "@ProductStyle", DbType.String, filter.ProductStyle);
                    // isTotal is a bool bound with DbType.Int32, the same way the other two
                    // statistics reports send it.
                    DbInstance.AddInParameter(comm, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(comm, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(comm, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(comm, "@handlerTypeID", DbType.String, filter.HandlerTypeID);
                    DbInstance.AddInParameter(comm, "@chvInterunitTypeId", DbType.String, filter.InterunitTypeId);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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

        public DataTable SelectCustomerActiveStatisticsList(CustomerActiveStatisticsFilter filter, bool isTotal)
        {
            try
            {
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_SalesRegisterReportCustomActive"))
                {
                    // Turns the numeric comparison choice into the operator text the procedure
                    // receives. NumStyle 1 gives "=", 2 gives "<", and 3 gives ">". Any other
                    // value, 0 included, keeps the default ">". For example, NumStyle 2 with
                    // SalesNum "5" sends "<" and "5".
                    var symbol = ">";
                    switch (filter.NumStyle)
                    {
                        case 1: symbol = "="; break;
                        case 2: symbol = "<"; break;
                        case 3: symbol = ">"; break;
                    }
                    DbInstance.AddInParameter(comm, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(comm, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    DbInstance.AddInParameter(comm, "@chvCommonityName", DbType.String, filter.CommonityName);
                    DbInstance.AddInParameter(comm, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(comm, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(comm, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(comm, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(comm, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(comm, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(comm, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(comm, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(comm, "@chvNumStyle", DbType.String, symbol);
                    // SalesNum is passed as a string, paired with the operator chosen by the
                    // switch above.
                    DbInstance.AddInParameter(comm, "@chvSalesNum", DbType.String, filter.SalesNum);
                    DbInstance.AddInParameter(comm, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(comm, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@flag", DbType.String, filter.Flag);
                    // The sort field here comes from filter.Order; the other reports use a
                    // SortField property.
                    DbInstance.AddInParameter(comm, "@chvSortField", DbType.String, filter.Order);
                    DbInstance.AddInParameter(comm, "@ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(comm, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(comm, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(comm, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(comm, "@chvInterunitTypeId", DbType.String, filter.InterunitTypeId);
                    DbInstance.AddInParameter(comm, "@handlerTypeID", DbType.String, filter.HandlerTypeID);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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

        public DataTable SelectProductExchangeStatisticsList(ProductExchangeStatisticsFilter filter, bool isTotal)
        {
            try
            {
                // Product report. Amount range, product classifications, completion-date window,
                // commodity, creator, department, customer classifications and customer all go to
                // spCRM_CommodityForSalesRegister. TopNo, sorting, paging and the total flag are
                // passed the same way as in the customer ranking.
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_CommodityForSalesRegister"))
                {
                    DbInstance.AddInParameter(comm, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(comm, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    // The product classifications are bound as Int32, while the u-prefixed
                    // customer classifications below are bound as strings.
                    DbInstance.AddInParameter(comm, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(comm, "@intClassification2", DbType.Int32, filter.Classification2);
                    DbInstance.AddInParameter(comm, "@intClassification3", DbType.Int32, filter.Classification3);
                    DbInstance.AddInParameter(comm, "@CompleteStartDate", DbType.DateTime, filter.CompleteStartDate);
                    DbInstance.AddInParameter(comm, "@CompleteEndDate", DbType.DateTime, filter.CompleteEndDate);
                    DbInstance.AddInParameter(comm, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@commodityTypeId", DbType.String, filter.CommodityTypeId);
                    DbInstance.AddInParameter(comm, "@creatorTypeId", DbType.String, filter.CreatorTypeId);
                    DbInstance.AddInParameter(comm, "@Department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(comm, "@uStyle", DbType.String, filter.UStyle);
                    DbInstance.AddInParameter(comm, "@uClassification1", DbType.String, filter.UClassification1);
                    DbInstance.AddInParameter(comm, "@uClassification2", DbType.String, filter.UClassification2);
                    DbInstance.AddInParameter(comm, "@uClassification3", DbType.String, filter.UClassification3);
                    DbInstance.AddInParameter(comm, "@uClassification4", DbType.String, filter.UClassification4);
                    DbInstance.AddInParameter(comm, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    DbInstance.AddInParameter(comm, "@flag", DbType.String, filter.Flag);
                    DbInstance.AddInParameter(comm, "@TopNo", DbType.Int32, filter.TopNo);
                    DbInstance.AddInParameter(comm, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(comm, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(comm, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(comm, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(comm, "@handlerTypeID", DbType.String, filter.HandlerTypeID);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取一个销售出库的回款与客户关联后剩余金额
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public decimal? SelectOldPayMoney(string typeid)
        {
            try
            {
                // Reads the register's PayMoney directly from the table.
                string strSql = @"SELECT PayMoney FROM dbo.CRM_SalesRegister WHERE TypeID=@TypeID";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "TypeID", DbType.String, typeid);
                    object oPayMoney = this.DbInstance.ExecuteScalar(comm);
                    // There are three outcomes. A row with NULL PayMoney returns null, and a row
                    // with a value returns that value as decimal. With no row at all,
                    // ExecuteScalar returns null, which is not DBNull, so Convert.ToDecimal(null)
                    // runs and yields 0. A missing register therefore reads as 0, not as null.
                    return oPayMoney == DBNull.Value ? null : Convert.ToDecimal(oPayMoney);
                }
            }
            catch (CrmCustomException) { throw; }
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

        public DataTable SelectReturnedMoneyLog(string salesRegisterTypeID)
        {
            try
            {
                // Lists one register's sales-record collection rows, newest first by createDate,
                // with each creator's name. The JOIN is inner, so a row whose CreatorTypeID has no
                // CRM_Employee match is left out of the list.
                string strSql = @"SELECT A.*,B.Name AS CreatorName FROM [CRM_Gather] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) WHERE A.CoSaleRegisterTypeID = @CoSaleRegisterTypeID and GatherType=@GatherType order by A.createDate desc";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "CoSaleRegisterTypeID", DbType.String, salesRegisterTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "GatherType", DbType.Int32, (int)GatherType.SalesRecord);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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

        public DataTable SelectReturnedMoneyLog(int id)
        {
            try
            {
                // Fetches a single collection row by its numeric ID, with no GatherType filter.
                // The same inner join means a row whose creator has no employee match comes back
                // as an empty table.
                string strSql = @"SELECT A.*,B.Name AS CreatorName FROM [CRM_Gather] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) WHERE A.ID = @ID";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "ID", DbType.String, id);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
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
        /// 销售出库登记回款的业务
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="moneyLogInfo"></param>
        /// <param name="salesRegisterIsAudit">生成回款记录时，对应的销售出库是否是已审核状态</param>
        /// <param name="byAddRegister">是否是添加销售出库时生成回款记录</param>
        public void InsertGatherMoney(string usertypeid, GatherMoneyLogInfo moneyLogInfo,bool salesRegisterIsAudit,bool byAddRegister=false)
        {
            try
            {
                // Builds a two-statement batch: insert the collection row, then adjust the owning
                // register unless byAddRegister is true. The audit flag written on the new row is
                // the opposite of salesRegisterIsAudit, and the choice also decides whether
                // ArMoney moves.
                string strSql = "";
                //添加销售出库时生成的回款不需要修改SalesRegister.PayMoney
                if (salesRegisterIsAudit)
                {
                    // Register already audited: the row is inserted unaudited (IsAudit 0) and only
                    // PayMoney grows. Example: PayMoney 1000, ArMoney 5000 and nGetMoney 300 give
                    // PayMoney 1300, while ArMoney stays 5000 until GatherMoneyAudit approves the
                    // row and subtracts 300. With byAddRegister true the {0} slot is empty, and
                    // neither amount changes.
                    strSql = string.Format(@"INSERT INTO [CRM_Gather]([CoSaleRegisterTypeID],[CreatorTypeID],[Description],[nGetMoney],[IsAudit],GatherType) VALUES(@CoSaleRegisterTypeID,@CreatorTypeID,@Description,@nGetMoney,0,@GatherType);
                               {0}
                                ", byAddRegister ? "" : "UPDATE [CRM_SalesRegister] SET [PayMoney]=[PayMoney] + @nGetMoney WHERE [TypeID] = @CoSaleRegisterTypeID");
                }
                else 
                {
                    // Register not audited: the row goes in already audited (IsAudit 1), and the
                    // register moves both ways at once. With the same numbers, PayMoney goes from
                    // 1000 to 1300 and ArMoney from 5000 to 4700. A later un-audit through
                    // GatherMoneyAudit adds the 300 back to ArMoney.
                    strSql = string.Format(@"INSERT INTO [CRM_Gather]([CoSaleRegisterTypeID],[CreatorTypeID],[Description],[nGetMoney],[IsAudit],GatherType) VALUES(@CoSaleRegisterTypeID,@CreatorTypeID,@Description,@nGetMoney,1,@GatherType);
                               {0}
                            ", byAddRegister ? "" : "UPDATE [CRM_SalesRegister] SET [PayMoney]=[PayMoney] + @nGetMoney,[ArMoney] = [ArMoney] - @nGetMoney WHERE [TypeID] = @CoSaleRegisterTypeID");
                }
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The register key and the description both pass through ReplaceSqlInjectChar
                    // before binding. The creator comes from usertypeid, not from moneyLogInfo.
                    DbInstance.AddInParameter(comm, "@CoSaleRegisterTypeID", DbType.String, moneyLogInfo.CoSaleRegisterTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(comm, "@Description", DbType.String, moneyLogInfo.Description.ReplaceSqlInjectChar());
                    // The amount is bound as Double. The same @nGetMoney feeds the insert and any
                    // PayMoney or ArMoney update, so the row and the register always move by the
                    // same figure.
                    DbInstance.AddInParameter(comm, "@nGetMoney", DbType.Double, moneyLogInfo.nGetMoney);
                    DbInstance.AddInParameter(comm, "@GatherType", DbType.Int32, (int)GatherType.SalesRecord);
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 回款表的审核功能
        /// </summary>
        /// <param name="audit">true：审核；false：反审核</param>
        /// <param name="id"></param>
        /// <param name="salesRegisterID"></param>
        /// <param name="money"></param>
        public void GatherMoneyAudit(bool audit,int id,string salesRegisterID,double money)
        {
            try
            {
                // Worked example with ArMoney 4700 and money 300. Audit runs both updates
                // unconditionally, giving IsAudit 1 and ArMoney 4400. Un-audit clears IsAudit only
                // where it is 1, and @@ROWCOUNT reports whether that happened. The first un-audit
                // therefore restores ArMoney to 4700, and a repeat finds no audited row and leaves
                // ArMoney unchanged.
                string strSql = "";
                // Auditing and un-auditing are exact mirrors: each flips IsAudit and moves ArMoney
                // by the same money in opposite directions. Auditing twice moves ArMoney twice; an
                // un-audit adds the money back only while the record is still marked audited.
                if (audit)
                {
                    //回款审核时，对应的销售出库将该笔款额统计为“应收款额”-
                    strSql = @"Update CRM_Gather set IsAudit=1 WHERE ID = @ID;
                               Update CRM_SalesRegister SET  ArMoney=ArMoney-@money WHERE TypeID=@TypeID --AND ArMoney>0";
                }
                else
                {
                    //回款反审核时，则将该笔款额不统计至对应的销售出库的“应收款额”
                    strSql = @"Update CRM_Gather set IsAudit=0 WHERE ID = @ID AND IsAudit=1;
                               IF @@ROWCOUNT>0
                               Update CRM_SalesRegister set ArMoney=ArMoney+@money where TypeID=@TypeID";
                }

                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The amount comes from the caller, not from the CRM_Gather row. It has to
                    // equal that row's nGetMoney for the register's ArMoney to stay consistent
                    // with its collections.
                    DbInstance.AddInParameter(comm, "@ID", DbType.Int32, id);
                    DbInstance.AddInParameter(comm, "@TypeID", DbType.String, salesRegisterID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@money", DbType.Double, money);
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Deletes one collection row, but only if it is unaudited; an audited row stays in place
        /// and the call returns without error. For an unaudited row, the batch reads its amount and
        /// register key, subtracts the amount from that register's PayMoney, then deletes the row.
        /// Example: nGetMoney 300 against PayMoney 1300 leaves PayMoney 1000. ArMoney is not
        /// touched, which fits an unaudited row, because InsertGatherMoney and GatherMoneyAudit
        /// only lower ArMoney while a row is audited.
        /// </summary>
        public void DeleteGatherMoney(int id)
        {
            try
            {
                //只有当IsAudit=False 时 再去更新 SalesRegister.PayMoney。
                string strSql = string.Format(@"
                                    IF EXISTS(SELECT 1 FROM CRM_Gather WHERE ID={0} AND IsAudit=0)
                                    BEGIN
                                        DECLARE @nGetMoney NUMERIC(18,4);
                                        DECLARE @MasterID VARCHAR(30);
                                        SELECT @nGetMoney=nGetMoney,@MasterID=CoSaleRegisterTypeID FROM dbo.CRM_Gather  WHERE ID={0};
                                        UPDATE dbo.CRM_SalesRegister SET PayMoney=PayMoney-@nGetMoney WHERE TypeID=@MasterID;
                                        DELETE CRM_Gather WHERE ID={0};
                                    END
                                    
                                    ", id);
                // The int id is written into the SQL text through string.Format, and the batch
                // runs as plain text without bound parameters. @nGetMoney is declared
                // NUMERIC(18,4), so the PayMoney subtraction is carried to four decimal places.
                DbInstance.ExecuteNonQuery(CommandType.Text, strSql);
            }
            catch (CrmCustomException) { throw; }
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
        /// Drill-down to a single product. The product TypeID, the date range as strings and the
        /// employee scope are passed directly. Creator, department, customer classification,
        /// customer and handler narrowing come from a ProductExchangeStatisticsFilter, the same
        /// filter type SelectProductExchangeStatisticsList takes.
        /// </summary>
        public DataTable SelectProductDetails(string productTypeId, string employeeTypeId, string startDate, string endDate,ProductExchangeStatisticsFilter filter)
        {
            try
            {
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_SalesRegisterReportCustomCommodity"))
                {
                    DbInstance.AddInParameter(comm, "chvTypeID", DbType.String, productTypeId);
                    DbInstance.AddInParameter(comm, "startDate", DbType.String, startDate);
                    DbInstance.AddInParameter(comm, "endDate", DbType.String, endDate);
                    DbInstance.AddInParameter(comm, "@creatorTypeId", DbType.String, filter.CreatorTypeId);
                    DbInstance.AddInParameter(comm, "@Department", DbType.String, filter.Department);

                    DbInstance.AddInParameter(comm, "@uStyle", DbType.String, filter.UStyle);
                    DbInstance.AddInParameter(comm, "@uClassification1", DbType.String, filter.UClassification1);
                    DbInstance.AddInParameter(comm, "@uClassification2", DbType.String, filter.UClassification2);
                    DbInstance.AddInParameter(comm, "@uClassification3", DbType.String, filter.UClassification3);
                    DbInstance.AddInParameter(comm, "@uClassification4", DbType.String, filter.UClassification4);
                    DbInstance.AddInParameter(comm, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);

                    DbInstance.AddInParameter(comm, "@HandlerTypeId", DbType.String, filter.HandlerTypeID);

                    // The employee scope comes from the employeeTypeId argument, not from a field
                    // of the filter.
                    DbInstance.AddInParameter(comm, "chvEmployeeTypeID", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Customer drill-down for the sales ranking. isContract picks the contract list procedure
        /// instead of the sales-register one, mirroring the switch in
        /// SelectCustomerSaleStatisticsList. Both procedures receive the same seven parameters.
        /// </summary>
        public DataTable SelecetCustomerDetails(string employeeTypeId, string typeID, string startDate, string endDate, string productStyle, string CommonityName,string HandlerTypeId,bool isContract)
        {
            try
            {
                string proc = "spCRM_SalesRegisterReportCustomSalesList";
                if (isContract)
                {
                    proc = "spCRM_ContractReportCustomerList";
                }
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand(proc))
                {
                    DbInstance.AddInParameter(comm, "chvInterunitTypeID", DbType.String, typeID);
                    DbInstance.AddInParameter(comm, "startDate", DbType.String, startDate);
                    DbInstance.AddInParameter(comm, "endDate", DbType.String, endDate);
                    DbInstance.AddInParameter(comm, "handlerTypeID", DbType.String, HandlerTypeId);
                    DbInstance.AddInParameter(comm, "chvEmployeeTypeID", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(comm, "@productStyle", DbType.String, productStyle);
                    DbInstance.AddInParameter(comm, "@CommonityName", DbType.String, CommonityName);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 获取经销产品活跃统计参看产品清单
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <param name="typeID"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelecetCustomerActiveDetails(string employeeTypeId, string typeID, string startDate, string endDate, string handlerTypeId, bool isContract)
        {
            try
            {
                // Unlike the drill-downs above, no procedure switch happens here. One procedure is
                // always called, and isContract is passed to it as a Boolean parameter.
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_CustomerActiveDetails"))
                {
                    DbInstance.AddInParameter(comm, "chvInterunitTypeID", DbType.String, typeID);
                    DbInstance.AddInParameter(comm, "startDate", DbType.String, startDate);
                    DbInstance.AddInParameter(comm, "endDate", DbType.String, endDate);
                    DbInstance.AddInParameter(comm, "handlerTypeID", DbType.String, handlerTypeId);
                    DbInstance.AddInParameter(comm, "chvEmployeeTypeID", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(comm, "isContract", DbType.Boolean, isContract);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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



        public decimal SelectProductQTY(string TypeID)
        {
            try
            {
                // Sums Qty over the register's commodity lines with CoType 2, the code
                // SelectTotalAndQtyByTypeId also uses for sales. ISNULL turns the no-lines case
                // into 0, so such a register returns 0 rather than failing in Convert.ToDecimal.
                string sql = "SELECT isnull(SUM(Qty),0) as Qty  From  CRM_SalesCoCommodity WHERE CoSalesTypeID=@CoSalesTypeID and CoType=2 ";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "CoSalesTypeID", DbType.String, TypeID);

                    return Convert.ToDecimal(DbInstance.ExecuteScalar(comm));
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// Fetches the whole filtered export set in one call, then cuts out one page in memory.
        /// totalCount is the row count before paging. returnCount puts a further upper limit on the
        /// last row index.
        /// </summary>
        public DataTable SelectSalesLogListForExport(ExchangeLogListFilter search, int pageIndex, int pageSize, int returnCount, out int totalCount)
        {
            try
            {
                // This ExecuteDataSet overload takes a procedure name plus values that the
                // Enterprise Library Database matches to the procedure's parameters by position.
                // The argument order must follow the parameter order of
                // spCRM_SalesRegisterListForExport; inserting or moving one value shifts every
                // later one.
                DataTable dsAll = this.DbInstance.ExecuteDataSet("spCRM_SalesRegisterListForExport",
                        string.IsNullOrWhiteSpace(search.Keywords) ? string.Empty : search.Keywords.ReplaceSqlInjectChar(),
                        search.LowerSum,
                        search.UpperSum,
                        search.CommonityName,
                        search.Buyer,
                        search.Seller,
                        search.CompanyName,
                        search.Creator,
                        search.Department,
                        search.DateLowerLimit,
                        search.DateUpperLimit,
                        search.EmployeeTypeID,
                        search.InterunitStyle,
                        search.InterunitClassification1,
                        search.InterunitClassification2,
                        search.InterunitClassification3,
                        search.InterunitClassification4,
                        search.InterunitExpField1,
                        search.InterunitExpField2,
                        search.InterunitExpField3,
                        search.IsComplete,
                        search.SortField,
                        search.HandlerTypeId,
                        search.ProductStyle
                    ).Tables[0];
                // A returnCount of 0 means no cap. Replacing it with int.MaxValue keeps the
                // comparison below from ever lowering iEnd.
                if (returnCount == 0) returnCount = int.MaxValue;
                totalCount = 0;
                if (dsAll != null && dsAll.Rows.Count > 0)
                {
                    int dsCount = totalCount = dsAll.Rows.Count;
                    // Page bounds are zero-based and inclusive, and pageIndex counts from 1.
                    // pageSize 20 with pageIndex 3 gives iStart 40 and iEnd 59. pageIndex 0 gives
                    // iEnd -1, so the loop breaks at once and an empty page is returned.
                    int iStart = pageSize * (pageIndex - 1);
                    int iEnd = pageSize * pageIndex - 1;
                    // With returnCount 50 in the example above, iEnd drops from 59 to 50, so rows
                    // at indexes 40 through 50 are copied, eleven rows in all.
                    if (iEnd > returnCount) iEnd = returnCount;
                    // Clone copies only the schema, so pageTable starts empty with the same
                    // columns. ImportRow then copies each chosen row across, and the loop stops as
                    // soon as i passes iEnd.
                    DataTable pageTable = dsAll.Clone();
                    for (int i = 0; i < dsCount; i++)
                    {
                        if (i >= iStart && i <= iEnd)
                        {
                            pageTable.ImportRow(dsAll.Rows[i]);
                        }
                        else if (i > iEnd) break;
                    }
                    return pageTable;
                }
                // Reached when the result table is null or has no rows. That table is returned as
                // is, and totalCount stays 0.
                return dsAll;
            }
            catch (CrmCustomException) { throw; }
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
        /// 根据订单号，查询出往来单位的Id
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public string getSaleRegisterInterunit(string TypeId)
        {
            // Returns the register's BuyerTypeID as a string. For a missing register,
            // ExecuteScalar returns null and the ToString call inside the try throws, which
            // surfaces as a ProgramException. A NULL BuyerTypeID comes back as DBNull and becomes
            // an empty string.
            var strSQL = @"SELECT BuyerTypeID FROM [CRM_SalesRegister] WHERE [TypeID]=@TypeId";
            try
            {
                using (DbCommand comm = DbInstance.GetSqlStringCommand(strSQL))
                {
                    DbInstance.AddInParameter(comm, "TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteScalar(comm).ToString();
                }
            }
            catch (CrmCustomException) { throw; }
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

        //查询当前销售出库的条数
        public int SelectSalesRegisterRecordTotal()
        {
            try
            {
                // Counts every row of CRM_SalesRegister, with no filter or employee scoping. The
                // boxed scalar is converted with Convert.ToInt32.
                string strSql = @"select count(*) from CRM_SalesRegister";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    return Convert.ToInt32(this.DbInstance.ExecuteScalar(comm));
                }
            }
            catch (CrmCustomException) { throw; }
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

        //销售回款未审核查询
        public DataTable SelectSaleLogNotAudit(ExchangeLogListFilter search, int pageIndex, int pageSize, bool calColTotal)
        {
            try
            {
                // Register list for the collection-audit view. It takes the same filter fields as
                // GetList plus a collection-date window, check and sign states and an IsAudit
                // selector, and the procedure pages the result.
                using (DbCommand comm = this.DbInstance.GetStoredProcCommand("spCRM_SalesNotAuditRegisterList"))
                {
                    DbInstance.AddInParameter(comm, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(search.Keywords) ? string.Empty : search.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@numLowerSum", DbType.Decimal, search.LowerSum);
                    DbInstance.AddInParameter(comm, "@numUpperSum", DbType.Decimal, search.UpperSum);
                    DbInstance.AddInParameter(comm, "@chvCommonityName", DbType.String, search.CommonityName);
                    DbInstance.AddInParameter(comm, "@chvBuyer", DbType.String, search.Buyer);
                    DbInstance.AddInParameter(comm, "@chvSeller", DbType.String, search.Seller);
                    DbInstance.AddInParameter(comm, "@chvCompanyName", DbType.String, search.CompanyName);
                    DbInstance.AddInParameter(comm, "@chvCreator", DbType.String, search.Creator);
                    DbInstance.AddInParameter(comm, "@chvDepartment", DbType.String, search.Department);
                    // The GetMoneyDate bounds are sent alongside, not instead of, the
                    // DateLowerLimit and DateUpperLimit bounds, so both windows reach the
                    // procedure.
                    DbInstance.AddInParameter(comm, "@dtGetMoneyDateLower", DbType.DateTime, search.GetMoneyDateLower);
                    DbInstance.AddInParameter(comm, "@dtGetMoneyDateUpper", DbType.DateTime, search.GetMoneyDateUpper);
                    DbInstance.AddInParameter(comm, "@dtmDateLowerLimit", DbType.DateTime, search.DateLowerLimit);
                    DbInstance.AddInParameter(comm, "@dtmDateUpperLimit", DbType.DateTime, search.DateUpperLimit);

                    DbInstance.AddInParameter(comm, "@chvEmployeeTypeID", DbType.String, search.EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@interunitStyle", DbType.String, search.InterunitStyle);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification1", DbType.String, search.InterunitClassification1);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification2", DbType.String, search.InterunitClassification2);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification3", DbType.String, search.InterunitClassification3);
                    DbInstance.AddInParameter(comm, "@intInterunitClassification4", DbType.String, search.InterunitClassification4);
                    DbInstance.AddInParameter(comm, "@InterunitExpField1", DbType.String, search.InterunitExpField1);
                    DbInstance.AddInParameter(comm, "@InterunitExpField2", DbType.String, search.InterunitExpField2);
                    DbInstance.AddInParameter(comm, "@InterunitExpField3", DbType.String, search.InterunitExpField3);
                    DbInstance.AddInParameter(comm, "@chvIsComplete", DbType.Int32, search.IsComplete);
                    DbInstance.AddInParameter(comm, "@chvSortField", DbType.String, search.SortField);
                    DbInstance.AddInParameter(comm, "@ProductStyle", DbType.String, search.ProductStyle);
                    DbInstance.AddInParameter(comm, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(comm, "@intPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(comm, "@handlerTypeId", DbType.String, search.HandlerTypeId);
                    // CheckState and SignState are nullable. When set, they are converted with
                    // ToDBString; when absent, an empty string is sent, so the procedure sees ""
                    // rather than NULL for no filter.
                    DbInstance.AddInParameter(comm, "@CheckState", DbType.String, search.CheckState.HasValue ? search.CheckState.Value.ToDBString() : string.Empty);
                    DbInstance.AddInParameter(comm, "@SignState", DbType.String, search.SignState.HasValue ? search.SignState.Value.ToDBString() : string.Empty);
                    DbInstance.AddInParameter(comm, "@IsAudit", DbType.Int32, search.IsAudit);
                    // The total flag is bound as Int32 here, unlike the Boolean flag in GetList.
                    DbInstance.AddInParameter(comm, "@calColTotal", DbType.Int32, calColTotal);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 根据回款内码获取回款记录
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectRetrunMoney(int id)
        {
            try
            {
                // Looks up one collection row by its CRM_Gather ID and returns it with its
                // register's subject, sum, PayMoney, ArMoney and buyer name. The join to
                // CRM_Gather is inner, so a collection with no matching register returns no rows,
                // while the LEFT joins never remove a row. sDate is the collection's createdate,
                // and aDate is the register's.
                string strSql = @"SELECT 
	                      a.typeId, a.subject, a.[ArMoney] ,a.PayMoney,
	                    s.createdate as 'sDate',s.description,s.ngetMoney,a.BuyerTypeID,d.Name as 'InterunitName' ,
	                     a.[sum],a.createDate as 'aDate'    ,a.[sum] ,s.isAudit,s.ID ,s.CreatorTypeID
		                FROM [CRM_SalesRegister] AS a   
		                Inner Join CRM_Gather as s on s.coSaleRegistertypeId=a.typeId 
		                LEFT JOIN [CRM_InterUnit] AS c ON a.[SellerTypeID] = c.[TypeID]    
		                LEFT JOIN [CRM_department] AS p ON a.[department] = p.[TypeID]    
		                LEFT JOIN [vwCRM_Interunit] AS d ON a.[BuyerTypeID] = d.[TypeID]    
		                LEFT JOIN [vwcrm_VirtualProfitSalesRegister] AS k ON a.[TypeID] = k.[CoSalesTypeID]   
		                LEFT JOIN [CRM_LinkMan] AS o ON a.linkmanTypeId=o.TypeId 
		                LEFT JOIN [CRM_Employee] AS e ON a.[CreatorTypeID] = e.[TypeID] where S.ID =@ID";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(comm, "ID", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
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

        #region CRM电子印章相关
        /// <summary>
        /// 查询销售出库或合同的产品数量与金额合计
        /// </summary>
        /// <returns></returns>
        public DataTable SelectTotalAndQtyByTypeId(string typeId, CrmBizObjectType objecttype)
        {
            try
            {
                // Maps the business object type to the CoType code of its commodity lines.
                // Contract gives 4, Sales gives 2, and any other type also falls back to the
                // default 2.
                int type = 2;
                if (objecttype == CrmBizObjectType.Contract)
                {
                    type = 4;
                }
                else if (objecttype == CrmBizObjectType.Sales)
                {
                    type = 2;
                }
                // Totals quantity and amount over the matching commodity lines. With no lines the
                // query still returns one row, but both columns are NULL (DBNull in the table), so
                // callers have to check before converting.
                string strSelect = "SELECT sum(qty) as qty,sum(sum) As sum FROM CRM_SalesCoCommodity WHERE CoSalesTypeID =@typeId AND CoType=@cotype";

                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(strSelect))
                {
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(comm, "@cotype", DbType.Int32, type);

                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                // This method has no separate DbException branch, so database failures are also
                // logged under the unknown-error message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存销售出库回款明细里面的日期
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="lst"></param>
        public void InsertDate(string typeId, List<SalesRegisterCoDateInfo> lst)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Replaces the register's whole date list in a single batch. Existing rows for
                // typeId are deleted first, then one insert per list element follows. An empty
                // list therefore just clears the dates. Any state the old rows held that lst does
                // not carry, such as a HandleDate set by UpdateSalesRegisterState, is not carried
                // over.
                sb.Append(@" if exists (select 1 from Crm_SalesRegisterCoDate where RegisterTypeID =@typeId) 


                                 begin 
                                    delete from Crm_SalesRegisterCoDate where RegisterTypeID =@typeId
                                 end 
                              ");
                for (int i = 0; i < lst.Count; i++)
                {
                    // Each placeholder gets the element index as a suffix, so every insert binds
                    // its own values. For two elements, the SQL uses @DateType0, @DateValue0,
                    // @IsOK0 and @DateType1, @DateValue1, @IsOK1. The insert has no column list,
                    // so the register key, the three values and GETDATE() fill the table's columns
                    // in their declared order.
                    sb.AppendFormat("insert into Crm_SalesRegisterCoDate values(@typeId,@DateType{0},@DateValue{0},@IsOK{0},GETDATE()); ", i);
                }
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(comm, "typeid", DbType.String, typeId);
                    // This loop must walk the same lst with the same indexes as the SQL-building
                    // loop above. Otherwise some @DateTypeN, @DateValueN or @IsOKN placeholders
                    // would have no matching parameter.
                    for (int i = 0; i < lst.Count; i++)
                    {
                        DbInstance.AddInParameter(comm, string.Format("DateType{0}", i), DbType.Int32, lst[i].DateType);
                        DbInstance.AddInParameter(comm, string.Format("DateValue{0}", i), DbType.DateTime, lst[i].DateValue);
                        DbInstance.AddInParameter(comm, string.Format("IsOK{0}", i), DbType.Boolean, lst[i].IsOK);
                    }
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
        /// 更改转销售出库状态
        /// </summary>
        /// <param name="typeId"></param>
        public void UpdateToSalesRegister(string typeId, CrmBizObjectType objectType)
        {
            try
            {
                string sql = "";
                // Contract objects get ToERP set to 1 on CRM_ContractManage. Every other object
                // type, not just Sales, sets isToSalesRegister to 1 on the register table.
                // Repeating the call writes the same value again.
                if (objectType == CrmBizObjectType.Contract)
                {
                    sql = "update CRM_ContractManage set ToERP=1 where TypeID=@typeId";
                }
                else
                {
                    sql = "UPDATE dbo.CRM_SalesRegister SET isToSalesRegister = 1 WHERE TypeID = @typeId";
                }
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "@typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException) { throw; }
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
    }
}
