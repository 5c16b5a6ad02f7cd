/*
 * Reads and writes office-supply stock-in bills and the stock totals tied to them in a SQL
 * database. OutAndInStorageLogInfo turns one DataRow of a stock movement record into typed
 * properties and keeps the constructor defaults wherever a column reads as no value. StorageFilter
 * adds product type and product style criteria to a paged filter. The data-access class checks
 * that a bill subject is unique, inserts and updates bills through stored procedures that take the
 * product lines as one XML string, deletes bills after taking approved quantities back out of
 * stock, reads a bill header and its lines, lists bills one page at a time, and sets or guards the
 * approval state. Every data-access method handles errors the same way: custom exceptions pass
 * through unchanged, and any other exception is logged and rethrown as ProgramException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// One stock movement row tied to a bill, built either empty or from a DataRow. The display
    /// properties BillTypeName and CrmStorageTime are worked out from the stored values each time
    /// they are read.
    /// </summary>
    public class OutAndInStorageLogInfo
    {
        /// <summary>
        /// constructor
        /// </summary>
        public OutAndInStorageLogInfo()
        {
            // These defaults are the values left in place when a row is null or a column reads as
            // no value. OperatorTypeID and OperatorName are not set here, so they stay null on an
            // instance built without a row.
            this.ID = 0;
            this.BillID = 0;
            this.BillSubject = string.Empty;
            // A row with no StorageTime value keeps the local time at which the object was built,
            // not a database time.
            this.StorageTime = System.DateTime.Now;
            this.ProductTypeID = string.Empty;
            this.ProductName = string.Empty;
            this.Amount = decimal.Zero;
            this.Price = decimal.Zero;
            this.TotalMoney = decimal.Zero;
            this.StorageBalance = decimal.Zero;
            this.BillType = OfficeProductBillType.Register;
        }
        /// <summary>
        /// 带参构造器
        /// </summary>
        /// <param name="row"></param>
        public OutAndInStorageLogInfo(DataRow row)
            : this()
        {
            // A null row leaves every default set by the chained parameterless constructor.
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                int? nullint;
                // Nullable reads guard each numeric and date field, so a null column keeps the
                // default rather than turning into 0 or throwing.
                nullint = sqlReader.ReadInt("ID");
                if (nullint.HasValue)
                    this.ID = nullint.Value;

                nullint = sqlReader.ReadInt("BillID");
                if (nullint.HasValue)
                    this.BillID = nullint.Value;

                // String columns are assigned directly without a HasValue check, so whatever
                // ReadString returns replaces the empty-string default as is.
                this.BillSubject = sqlReader.ReadString("BillSubject");
                this.OperatorTypeID = sqlReader.ReadString("OperatorTypeID");
                this.OperatorName = sqlReader.ReadString("OperatorName");

                System.DateTime? nullDateTime = sqlReader.ReadDateTime("StorageTime");
                if (nullDateTime.HasValue)
                    this.StorageTime = nullDateTime.Value;

                this.ProductTypeID = sqlReader.ReadString("ProductTypeID");
                this.ProductName = sqlReader.ReadString("ProductName");

                Decimal? nullDecimal = sqlReader.ReadDecimal("Amount");
                if(nullDecimal.HasValue)
                    this.Amount = nullDecimal.Value;

                nullDecimal = sqlReader.ReadDecimal("Price");
                if (nullDecimal.HasValue)
                    this.Price = nullDecimal.Value;

                nullDecimal = sqlReader.ReadDecimal("TotalMoney");
                if (nullDecimal.HasValue)
                    this.TotalMoney = nullDecimal.Value;

                nullDecimal = sqlReader.ReadDecimal("StorageBalance");
                if (nullDecimal.HasValue)
                    this.StorageBalance = nullDecimal.Value;

                // BillType is stored as an integer and cast to the enum. The C# cast does not
                // check the value, so a number with no named member still becomes that enum value.
                nullint = sqlReader.ReadInt("BillType");
                if (nullint.HasValue)
                    this.BillType = (OfficeProductBillType)nullint.Value;
            }           
        }

        public int ID { get; set; }
        public int BillID { get; set; }
        public string BillSubject { get; set; }
        public string OperatorTypeID { get; set; }
        public string OperatorName { get; set; }
        public OfficeProductBillType BillType { get; set; }
        /// <summary>
        /// This field initializer runs before either constructor body, so every instance fetches
        /// the named-enum table for OfficeProductBillType from the shared dictionary when it is
        /// created.
        /// </summary>
        private Hashtable BILLTYPE_DICT = (Hashtable)CrmCommonWidgets.NAMED_ENUMNAME_DICT["OfficeProductBillType"];

        public string BillTypeName
        {
            get
            {
                // The lookup key is the enum's ToString() text. A key that is absent gives an
                // empty name instead of a null reference or an exception.
                if (!BILLTYPE_DICT.ContainsKey(this.BillType.ToString()))
                {
                    return string.Empty;
                }

                return BILLTYPE_DICT[this.BillType.ToString()].ToString();
            }
        }
        public System.DateTime StorageTime { get; set; }
        public string CrmStorageTime
        {
            get
            {
                // Formatted from StorageTime on every read, so it follows any later change to
                // StorageTime and has no stored value of its own.
                return CRMBusinessUtil.ToCRMDateTime(this.StorageTime, false);
            }
        }
        public string ProductTypeID { get; set; }
        public string ProductName { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal StorageBalance { get; set; }
    }

    /// <summary>
    /// 入库财务单查询条件             
    /// </summary>
    public class StorageFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 物品类型
        /// </summary>
        public string ProudctTypeID { get; set; }
        /// <summary>
        ///物品型号
        /// </summary>
        public string ProductStyle { get; set; }
    }
    /// <summary>
    /// 办公用品入库财务单管理
    /// 1.查看列表
    /// 2.查看详情
    /// 3.录入财务单
    /// 4.编辑财务单
    /// 增加更新日志
    /// 改造为存储过程
    /// 增加删除功能
    /// </summary>
    internal class OfficeProductStorageInBillManageDAL : CrmDalBase
    {
        /// <summary>
        /// 是否存在财务单名称
        /// </summary>
        /// <param name="subject">财务单名称</param>
        /// <param name="billid">单据编号</param>
        /// <returns>是否存在不存在时返回false</returns>
        public bool Exist(string subject, int? billid=null)
        {
            // Returns true when another bill already uses the subject. When billid is set, the
            // bill being edited is left out of the check.
            try
            {
                // TOP 1 1 returns a single 1 when any row matches and no row otherwise.
                // ExecuteScalar then gives null, which the return below reads as "not found".
                string sqlstr = "SELECT TOP 1 1 FROM dbo.CRM_OfficeProductStorageInBill WHERE Subject=@Subject";

                //编辑时的判断逻辑
                if (billid.HasValue && billid.Value > 0)
                    sqlstr += " AND ID<>@BillID";

                // The ID<>@BillID clause is added only for a positive billid. For example, when
                // bill 7 is edited with its subject unchanged, its own row is excluded and the
                // result is false. A null or 0 billid checks against every bill.
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(command, "@Subject", DbType.String, subject);
                    DbInstance.AddInParameter(command, "@BillID", DbType.Int32, billid);
                    object obj = DbInstance.ExecuteScalar(command);
                    // Both null and DBNull count as "no match", so only a real returned value
                    // means the subject is taken.
                    return !(null == obj || obj == DBNull.Value);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original custom exception and its stack trace for the
                // caller.
                throw;
            }
            catch (DbException de)
            {
                // The full exception text is written to the log here because the ProgramException
                // thrown next carries only the message and not the inner exception.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }       

        /// <summary>
        /// 添加
        /// 自动生成单据编号
        /// 新增处理日志
        /// 改为存储过程
        /// </summary>
        /// <param name="model">入库单信息</param>
        /// <param name="productxml">产品XML</param>
        public void Insert(OfficeProductStorageInBillInfo model,string productxml)
        {
            try
            {
                //存储过程
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageInBillAdd"))
                {
                    // The new bill's header fields go to the stored procedure one by one, and the
                    // product lines go as the single productxml string. The XML layout must match
                    // what the procedure parses.
                    DbInstance.AddInParameter(command, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(command, "@RegisterTime", DbType.DateTime, model.RegisterTime);
                    DbInstance.AddInParameter(command, "@HandPersonTypeID", DbType.String, model.HandPersonTypeID);
                    DbInstance.AddInParameter(command, "@HandPersonDepartmentTypeID", DbType.String, model.HandPersonDepartmentTypeID);
                    DbInstance.AddInParameter(command, "@SupplierTypeID", DbType.String, model.SupplierTypeID);
                    DbInstance.AddInParameter(command, "@CreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(command, "@Remark", DbType.String, model.Remark);
                    DbInstance.AddInParameter(command, "@ProductXML", DbType.String, productxml);
                    // @BillID is an output parameter that the stored procedure fills in. Size 4
                    // matches an Int32.
                    DbInstance.AddOutParameter(command, "@BillID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(command);
                    // The new ID is written back onto the caller's model, so the caller can read
                    // model.ID after Insert returns.
                    model.ID = Convert.ToInt32(DbInstance.GetParameterValue(command, "@BillID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 得到公司有多少单据
        /// </summary>
        /// <returns></returns>
        public int SelectStorageInBilltotal()
        {
            try
            {
                // Counts every stock-in bill in the table with no filter on state, creator or
                // date. count(ID) skips only rows whose ID is null.
                string sqlstr = "select count(ID) from CRM_OfficeProductStorageInBill";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(command));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 更新财务单名称
        /// 更新日志
        /// </summary>
        /// <param name="userTypeId">操作者编号</param>
        /// <param name="model">入库单信息</param>
        /// <param name="productxml">产品列表</param>
        public void Update(string userTypeId, OfficeProductStorageInBillInfo model, string productxml)
        {
            //存储过程
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageInBillUpdate"))
                {
                    // The bill to change is found by model.ID, so the model must carry an existing
                    // ID, such as one filled in by Insert or read by SelectSingle.
                    DbInstance.AddInParameter(command, "@BillID", DbType.Int32, model.ID);
                    DbInstance.AddInParameter(command, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(command, "@RegisterTime", DbType.DateTime, model.RegisterTime);
                    DbInstance.AddInParameter(command, "@HandPersonTypeID", DbType.String, model.HandPersonTypeID);
                    DbInstance.AddInParameter(command, "@HandPersonDepartmentTypeID", DbType.String, model.HandPersonDepartmentTypeID);
                    DbInstance.AddInParameter(command, "@SupplierTypeID", DbType.String, model.SupplierTypeID);
                    DbInstance.AddInParameter(command, "@Remark", DbType.String, model.Remark);
                    // The editor comes from userTypeId and not from the model, so the model's
                    // CreatorTypeID is not sent on update.
                    DbInstance.AddInParameter(command, "@EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddInParameter(command, "@ProductXML", DbType.String, productxml);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除入库单
        /// </summary>
        /// <param name="billids"></param>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                // Joins the IDs into a comma list for each IN ({0}). For example, {3, 8} becomes
                // "3,8". An empty sequence gives IN (), which SQL Server rejects, and that error
                // comes back as a ProgramException.
                string idstr=string.Join(",",billids);
                // The batch first reverses stock for bills with CheckState=2 only. For each
                // product line it subtracts Amount from stock and Amount*Price from Balance: a
                // line of 5 at 2.5 lowers Amount by 5 and Balance by 12.5. The inner join to
                // Crm_OfficeProductStorage skips lines whose product has no stock row. Product
                // lines are then deleted before their headers, and the full-text index entries
                // last.
                string sqlstr = string.Format(@"
                        --先减掉库存
                        DECLARE @ProductTypeID VARCHAR(30) ,@Amount NUMERIC(18, 4) ,@Price NUMERIC(18,4)
                        DECLARE #CUR CURSOR STATIC
                        FOR SELECT b.ProductTypeID,b.Amount,b.Price FROM dbo.CRM_OfficeProductStorageInBill AS a
                            INNER JOIN CRM_OfficeProductStorageInBill_Products AS b ON a.ID = b.BillID AND a.CheckState=2 AND a.ID IN ({0})
                            INNER JOIN Crm_OfficeProductStorage AS c ON b.ProductTypeID = c.ProductTypeID  
	                    OPEN #CUR
	                    FETCH NEXT FROM #CUR INTO @ProductTypeID,@Amount,@Price
	                    WHILE @@FETCH_STATUS=0
	                    BEGIN
		                    UPDATE Crm_OfficeProductStorage SET Amount=Amount - @Amount,Balance=Balance - @Amount*@Price WHERE ProductTypeID=@ProductTypeID
		
		                    FETCH NEXT FROM #CUR INTO @ProductTypeID,@Amount,@Price
	                    END	
	                    CLOSE #CUR
	                    DEALLOCATE #CUR

                        DELETE dbo.CRM_OfficeProductStorageInBill_Products WHERE BillID IN({0});
                        DELETE dbo.CRM_OfficeProductStorageInBill WHERE ID IN({0});
                        DELETE FROM dbo.CRM_FullIndexTables WHERE CobjectType='OfficeProductStorageInBill' AND CobjectId in({0})
                        ",idstr); 
                // The whole script runs as one text batch with no parameters. All the values in it
                // come from the integer IDs formatted above.
                DbInstance.ExecuteNonQuery(CommandType.Text, sqlstr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 查询入库财务单单个内信                       
        /// </summary>
        /// <param name="billid">单据编号</param>
        /// <returns>入库财务单的内容</returns>
        public DataRow SelectSingle(int billid)
        {
            try
            {
                // Left joins keep the bill even when the handler, editor, department, creator or
                // supplier row is missing, and the matching name columns come back null. A null
                // CheckState is returned as 0.
                string sqlstr = @"SELECT  a.ID ,
                                    a.Subject ,
                                    a.HandPersonTypeID,
                                    a.HandPersonDepartmentTypeID,
                                    a.SupplierTypeID,
                                    a.RegisterTime,
                                    a.Remark ,
                                    a.CreatorTypeID ,
                                    a.CreateTime ,
                                    a.LastModifyTime,
                                    a.TotalMoney,
                                    HandPerson.Name AS HandPersonName,
                                    dept.Name AS HandPersonDepartmentName,
                                    CreatorTypeId.Name AS CreatorName,
                                    Supplier.Name AS SupplierName,
                                    ISNULL(a.CheckState,0) AS CheckState,a.EditorTypeId,ed.Name as EditorName
                            FROM    dbo.CRM_OfficeProductStorageInBill AS a
                            LEFT JOIN dbo.CRM_Employee AS HandPerson  ON a.HandPersonTypeID=HandPerson.TypeID
                            LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                            LEFT JOIN dbo.CRM_Department AS dept ON a.HandPersonDepartmentTypeID=dept.TypeID
                            LEFT JOIN dbo.CRM_Employee AS CreatorTypeId ON a.CreatorTypeID=CreatorTypeId.TypeID
                            LEFT JOIN dbo.CRM_Interunit AS Supplier ON a.SupplierTypeID=Supplier.TypeID
                            WHERE  a.ID = @BillID;";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(command, "@BillID", DbType.Int32, billid);
                    DataTable dt= DbInstance.ExecuteDataSet(command).Tables[0];
                    // Returns null when no bill has this ID, so callers must check for null before
                    // reading columns.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }          
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 查询入库财务单的商品列表
        /// </summary>
        /// <param name="billid">单据编号</param>
        /// <returns>商品列表记录</returns>
        public DataTable SelectProductList(int billid)
        {
            try
            {
                // ProductTypeID is returned as CommodityTypeID and Remark as Summary. TotalPrice
                // is worked out per line: 3 at 4.5 gives 13.5. The left join keeps lines whose
                // commodity row is missing, with null SerialNumber, Name and Unit.
                string sqlstr = @"
                SELECT  a.ID ,
                        a.BillID ,
                        a.ProductTypeID AS CommodityTypeID ,
                        a.Amount ,
                        a.Price ,
                        a.Remark AS Summary,
                        b.SerialNumber,
                        b.Name,
                        b.Unit,
                        a.Amount*a.Price AS TotalPrice
                FROM    dbo.CRM_OfficeProductStorageInBill_Products AS a
                        LEFT JOIN dbo.CRM_Commodity AS b ON a.ProductTypeID = b.TypeID
                WHERE a.BillID=@BillID;
";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(command, "@BillID", DbType.Int32, billid);
                    // A bill with no lines gives an empty table, not null.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询入库财务单列表
        /// </summary>
        /// <param name="range">数据范围</param>
        /// <param name="filter">过虑条件</param>
        /// <returns>入库财务单列表</returns>
        public DataTable SelectBillList(ListDataRange range, OfficeProductStorageInBillFilter filter)
        {
            try
            {
                // The filter's Keywords is rewritten in place, so the caller's filter object holds
                // the changed text after the call.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();//关键字替换
                }

                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageInBillList"))
                {
                    // The range enum goes to the procedure as its integer value.
                    DbInstance.AddInParameter(command, "@Range", DbType.Int32, range);
                    // The procedure also receives the stock-in bill's object-type string, produced
                    // by CrmBizObjectTypeDBMap.ToDBString.
                    DbInstance.AddInParameter(command, "@BillType", DbType.String, ZalvoLio.Model.CrmBizObjectTypeDBMap.ToDBString(ZalvoLio.Model.CrmBizObjectType.OfficeProductStorageInBill));
                    DbInstance.AddInParameter(command, "@ViewEmployeeTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(command, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(command, "@CheckState", DbType.Int32, filter.CheckState);
                    DbInstance.AddInParameter(command, "@SignState", DbType.Int32, filter.SignState);
                    DbInstance.AddInParameter(command, "@CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    // When set, create-time bounds pass through ToMorning and ToLateNight; when
                    // not set, they pass as null. These two parameter names have no '@', unlike
                    // the rest. Register-time bounds are passed without any change.
                    DbInstance.AddInParameter(command, "StartCreateTime", DbType.DateTime, filter.StartCreateTime.HasValue ? filter.StartCreateTime.Value.ToMorning() : filter.StartCreateTime);
                    DbInstance.AddInParameter(command, "EndCreateTime", DbType.DateTime, filter.EndCreateTime.HasValue ? filter.EndCreateTime.Value.ToLateNight() : filter.EndCreateTime);
                    DbInstance.AddInParameter(command, "@ProductTypeID", DbType.String, filter.ProductTypeID);
                    DbInstance.AddInParameter(command, "@DepartmentTypeID", DbType.String, filter.DepartmentTypeID);
                    DbInstance.AddInParameter(command, "@SupplierTypeID", DbType.String, filter.SupplierTypeID);
                    DbInstance.AddInParameter(command, "@HandPersonTypeID", DbType.String, filter.HandPersonTypeID);
                    DbInstance.AddInParameter(command, "@StartRegisterTime", DbType.DateTime, filter.StartRegisterTime);
                    DbInstance.AddInParameter(command, "@EndRegisterTime", DbType.DateTime, filter.EndRegisterTime);
                    DbInstance.AddInParameter(command, "@ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(command, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(command, "@PageSize", DbType.Int32, filter.PageSize);
                    // @RecordCount is an output parameter holding the total match count, separate
                    // from the rows of the requested page.
                    DbInstance.AddOutParameter(command, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    // The output value is read after ExecuteDataSet has run, and it is stored on
                    // filter.TotalCount. The caller gets the page rows from the return value and
                    // the full count from the filter.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(command, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 更新业务单据审批状态
        /// </summary>
        /// <param name="tran">Tran,事务,如果参数为Null则不开启事务</param>
        /// <param name="billid">业务单据编号</param>
        /// <param name="state">审批状态</param>
        public void UpdateCheckState(DbTransaction tran,int billid, CheckStateType state)
        {
            try
            {
                string sqlstr = "UPDATE dbo.CRM_OfficeProductStorageInBill SET CheckState=@CheckState WHERE ID=@BillID;";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    // The CheckStateType enum is stored as its integer value.
                    DbInstance.AddInParameter(command, "@CheckState", DbType.Int32, state);
                    DbInstance.AddInParameter(command, "@BillID", DbType.Int32, billid);
                    // With a null transaction the update runs and commits on its own. With a
                    // transaction it joins the caller's transaction, and the caller's commit or
                    // rollback decides whether the change stays.
                    if (tran == null)
                    {
                        DbInstance.ExecuteNonQuery(command);
                    }
                    else
                    {
                        DbInstance.ExecuteNonQuery(command, tran);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 当前业务对象是否可以审批或签署
        /// </summary>
        /// <param name="typeID">当前业务对象的LastModifyTime与实际参数LastModifyDate是否一致</param>
        /// <param name="lastModifyDate">及LastModifyDate为DateTime.MinValue.ToString()</param>
        /// <returns>0为可以审批或签署，1为不能审批或签署</returns>
        public int CanCheckOrSign(string typeID, DateTime? lastModifyDate)
        {
            try
            {
                // With a date given, the result is 0 only when the bill's LastModifyTime lies in
                // the same whole second, since DATEDIFF(second, ...) = 0. Without a date, the
                // result is 0 only when the bill exists and has never been modified. Every other
                // case gives 1, including an ID with no bill.
                string sqlstr = @"
                   IF ISNULL(@LastModifyDate,'')<>''
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_OfficeProductStorageInBill WHERE ID = @TypeID AND DATEDIFF(second,LastModifyTime,@LastModifyDate) = 0)
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
	                ELSE
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_OfficeProductStorageInBill WHERE ID = @TypeID AND ISNULL(LastModifyTime,'') = '')
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
                ";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlstr))
                {
                   // The ID is sent as a string and compared in SQL with the numeric ID column.
                   DbInstance.AddInParameter(command, "@TypeID", DbType.String, typeID);
                   // A null lastModifyDate reaches the script as NULL, so ISNULL swaps in an empty
                   // value and the "never modified" branch runs.
                   DbInstance.AddInParameter(command, "@LastModifyDate", DbType.DateTime, lastModifyDate);                  
                   DbInstance.AddOutParameter(command, "@ErrorCode", DbType.Int32, 4);                  
                   DbInstance.ExecuteNonQuery(command);
                   // The script always sets @ErrorCode in one of its four branches, so the
                   // conversion here always has a value to read.
                   return Convert.ToInt32(DbInstance.GetParameterValue(command, "@ErrorCode"));
                }              
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException de)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, de));
                throw new ProgramException(de.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

    }
}
