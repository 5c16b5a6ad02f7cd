/*
 * Reads and writes office-supply stock-in bills and their product lines in the database. Each
 * method follows the same shape. It builds either an inline SQL command or a stored-procedure
 * command, binds parameters, executes, and maps the result to a bool, an int, a DataRow or a
 * DataTable. Insert and SelectBillList also write output values back into the objects passed in.
 * Every method funnels errors the same way: the custom CRM exception is rethrown as is, and any
 * other failure is logged and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;

using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 办公用品 入库单 数据访问
    /// </summary>
    internal class OfficeProductStorageInBillManageDAL : CrmDalBase
    {
        /// <summary>
        /// 根据入库单主题 判断是否存在
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="billid">入库单id</param>
        /// <returns></returns>
        public bool Exist(string subject, int? billid = null)
        {
            try
            {
                // TOP 1 1 yields the scalar 1 when any bill has this subject, and no row at all
                // (so a null scalar) when none does.
                string sqlWhere = "SELECT TOP 1 1 FROM dbo.CRM_OfficeProductStorageInBill WHERE Subject=@Subject";

                // A positive billid excludes that bill from the check, so a bill being edited does
                // not clash with its own subject. Example: bill 5 titled "A" being saved as "A"
                // finds no other match and returns false; a second bill titled "A" would return
                // true.
                if (billid != null && billid > 0)
                {
                    sqlWhere += " AND ID<>@BillID";
                }

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sqlWhere))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, subject);
                    // @BillID is bound even when the filter above was not appended; in that case
                    // the SQL simply does not reference it.
                    this.DbInstance.AddInParameter(dbCommand, "@BillID", DbType.Int32, billid);
                    object obj = this.DbInstance.ExecuteScalar(dbCommand);
                    // The check accepts both a null result and DBNull as "not found", so only a
                    // real returned value counts as existing.
                    return (obj != null && obj != DBNull.Value);
                }

            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions already carry their meaning and pass through untouched,
                // ahead of the broader handlers below.
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                // Database errors are logged with the full exception, but callers receive a
                // ProgramException holding only the message text.
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Any other exception gets the same log-and-wrap treatment, tagged as an unknown
                // error instead of a data-access error.
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>  
        /// 新增
        /// </summary>
        /// <param name="model">入库单信息 传入 返回ID</param>
        /// <param name="productxml">明细XML</param>
        public void Insert(OfficeProductStorageInBillInfo model, string productxml)
        {
            try
            {
                // The header fields and the line items go to the stored procedure in one call,
                // with the items serialized into the productxml string.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageInBillAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@RegisterTime", DbType.DateTime, model.RegisterTime);
                    DbInstance.AddInParameter(dbCommand, "@HandPersonTypeID", DbType.String, model.HandPersonTypeID);
                    DbInstance.AddInParameter(dbCommand, "@HandPersonDepartmentTypeID", DbType.String, model.HandPersonDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@SupplierTypeID", DbType.String, model.SupplierTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Remark", DbType.String, model.Remark);
                    DbInstance.AddInParameter(dbCommand, "@ProductXML", DbType.String, productxml);
                    // The new bill's id comes back through this output parameter; the size 4
                    // matches a 32-bit integer.
                    DbInstance.AddOutParameter(dbCommand, "@BillID", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The id is copied into model.ID, so callers read the new id from the object
                    // they passed in. A DBNull output would make Convert.ToInt32 throw, and that
                    // ends up as a ProgramException.
                    model.ID = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@BillID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取总数
        /// </summary>
        /// <returns></returns>
        public int SelectStorageInBilltotal()
        {
            try
            {
                // Counts every bill in the table with no filter, so it is independent of user,
                // state or date.
                string strsql = "select count(ID) from CRM_OfficeProductStorageInBill";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strsql))
                {
                    return Convert.ToInt32(this.DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <param name="productxml"></param>
        public void Update(OfficeProductStorageInBillInfo model, string productxml)
        {
            try
            {
                // Mirrors Insert but identifies the bill by @BillID and does not pass a creator.
                // The line items are again sent whole as productxml.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageInBillUpdate"))
                {
                    DbInstance.AddInParameter(dbCommand, "@BillID", DbType.Int32, model.ID);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@RegisterTime", DbType.DateTime, model.RegisterTime);
                    DbInstance.AddInParameter(dbCommand, "@HandPersonTypeID", DbType.String, model.HandPersonTypeID);
                    DbInstance.AddInParameter(dbCommand, "@HandPersonDepartmentTypeID", DbType.String, model.HandPersonDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@SupplierTypeID", DbType.String, model.SupplierTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Remark", DbType.String, model.Remark);
                    DbInstance.AddInParameter(dbCommand, "@ProductXML", DbType.String, productxml);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="billids"></param>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                // The ids are joined into a comma list and placed directly in the SQL text.
                // Example: ids 3 and 7 become IN(3,7). An empty sequence produces IN(), which the
                // database rejects, and that reaches the caller as ProgramException.
                var idString = string.Join(",", billids);
                // The product lines are deleted before their bills, so no line is left referring
                // to a bill that was removed in this batch.
                string sql = string.Format(@"
                        DELETE dbo.CRM_OfficeProductStorageInBill_Products WHERE BillID IN({0});
                        DELETE dbo.CRM_OfficeProductStorageInBill WHERE ID IN({0});
                        ", idString);
                DbInstance.ExecuteNonQuery(CommandType.Text, sql);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查单个入库单信息
        /// </summary>
        /// <param name="billid">入库单编号</param>
        /// <returns></returns>
        public DataRow SelectSingle(int billid)
        {
            try
            {
                // LEFT JOINs keep the bill even when the handler, department, creator or supplier
                // row is absent; the joined names are then null. A null CheckState is reported as
                // 0.
                string selectSql = @"SELECT  a.ID ,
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
                                    ISNULL(a.CheckState,0) AS CheckState
                            FROM    dbo.CRM_OfficeProductStorageInBill AS a
                            LEFT JOIN dbo.CRM_Employee AS HandPerson  ON a.HandPersonTypeID=HandPerson.TypeID
                            LEFT JOIN dbo.CRM_Department AS dept ON a.HandPersonDepartmentTypeID=dept.TypeID
                            LEFT JOIN dbo.CRM_Employee AS CreatorTypeId ON a.CreatorTypeID=CreatorTypeId.TypeID
                            LEFT JOIN dbo.CRM_Interunit AS Supplier ON a.SupplierTypeID=Supplier.TypeID
                            WHERE  a.ID = @BillID;";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(selectSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@BillID", DbType.Int32, billid);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // A bill id with no match yields null rather than an exception, so callers
                    // must check for null.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询入库单明细列表
        /// </summary>
        /// <param name="billid"></param>
        /// <returns></returns>
        public DataTable SelectProductList(int billid)
        {
            try
            {
                // Columns are renamed for the callers (ProductTypeID as CommodityTypeID, Remark as
                // Summary), and TotalPrice is computed per line. Example: Amount 3 at Price 2.5
                // gives TotalPrice 7.5. Lines whose product is missing from the commodity table
                // still appear, with null SerialNumber, Name and Unit.
                string selectSql = @"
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

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(selectSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@BillID", DbType.Int32, billid);
                    // An unknown bill id returns an empty table, not null.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据筛选条件获取 入库单 列表
        /// </summary>
        /// <param name="range">数据范围</param>
        /// <param name="filter">筛选条件</param>
        /// <returns></returns>
        public DataTable SelectBillList(ListDataRange range, OfficeProductStorageInBillFilter filter)
        {
            try
            {
                // The keywords are passed through ReplaceSqlInjectChar before binding, and the
                // result is written back into the caller's filter object.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageInBillList"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Range", DbType.Int32, range);
                    // The bill type is fixed to the stock-in bill's database string, so the shared
                    // list procedure returns only this bill type.
                    this.DbInstance.AddInParameter(dbCommand, "@BillType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.OfficeProductStorageInBill));
                    this.DbInstance.AddInParameter(dbCommand, "@ViewEmployeeTypeID", DbType.String, filter.CurrentUserTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, filter.Keywords);
                    this.DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.Int32, filter.CheckState);
                    this.DbInstance.AddInParameter(dbCommand, "@SignState", DbType.Int32, filter.SignState);
                    this.DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    // A start or end create time is adjusted with ToMorning or ToLateNight before
                    // it is sent; a null date stays null. The register-time bounds below are sent
                    // unchanged.
                    this.DbInstance.AddInParameter(dbCommand, "StartCreateTime", DbType.DateTime, filter.StartCreateTime.HasValue ? filter.StartCreateTime.Value.ToMorning() : filter.StartCreateTime);
                    this.DbInstance.AddInParameter(dbCommand, "EndCreateTime", DbType.DateTime, filter.EndCreateTime.HasValue ? filter.EndCreateTime.Value.ToLateNight() : filter.EndCreateTime);
                    this.DbInstance.AddInParameter(dbCommand, "@ProductTypeID", DbType.String, filter.ProductTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@DepartmentTypeID", DbType.String, filter.DepartmentTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@SupplierTypeID", DbType.String, filter.SupplierTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@HandPersonTypeID", DbType.String, filter.HandPersonTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@StartRegisterTime", DbType.DateTime, filter.StartRegisterTime);
                    this.DbInstance.AddInParameter(dbCommand, "@EndRegisterTime", DbType.DateTime, filter.EndRegisterTime);
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // The procedure reports the unpaged match count through @RecordCount,
                    // alongside the current page of rows.
                    this.DbInstance.AddOutParameter(dbCommand, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The output value is read after the result set has been loaded. It is stored
                    // in filter.TotalCount, so callers get the rows from the return value and the
                    // total from the filter.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改入库单状态 
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="billid"></param>
        /// <param name="state"></param>
        public void UpdateCheckState(DbTransaction tran, int billid, CheckStateType state)
        {
            try
            {
                string updateSql = "UPDATE dbo.CRM_OfficeProductStorageInBill SET CheckState=@CheckState WHERE ID=@BillID;";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(updateSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.Int32, state);
                    this.DbInstance.AddInParameter(dbCommand, "@BillID", DbType.Int32, billid);
                    // With a null transaction the update runs on its own. Otherwise it joins the
                    // caller's transaction and commits or rolls back with the rest of that work.
                    if (tran == null)
                        DbInstance.ExecuteNonQuery(dbCommand);
                    else
                        DbInstance.ExecuteNonQuery(dbCommand, tran);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
