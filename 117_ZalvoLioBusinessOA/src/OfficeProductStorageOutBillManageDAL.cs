/*
 * Data access for office-product stock-out bills. It checks subject uniqueness and creates and
 * edits bills through stored procedures that take the product lines as an XML string. It reads a
 * bill, its product lines and paged lists, sets the check state, and tests for concurrent edits
 * before checking or signing. Deleting bills first returns the stock of approved bills to the
 * storage table and then removes the bill rows. Every method uses the inherited DbInstance and the
 * same handler: CrmCustomException passes up unchanged, while database and other errors are logged
 * with their full text and rethrown as ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common;

namespace ZalvoLio.Business.OA
{
    /// <summary>OfficeProductStorageOutBill实体类数据访问之SQL语句描述类</summary>
    internal class OfficeProductStorageOutBillManageDAL : CrmDalBase
    {

        /// <summary>
        /// Returns true when a bill already uses the subject. A positive billid leaves that bill
        /// out, so an edited bill does not clash with itself. For example, Exist("A", 7) is true
        /// only if some bill other than 7 has subject A, while a null or zero billid checks every
        /// bill.
        /// </summary>
        public bool Exist(string subject,int? billid=null)
        {
            try
            {
                // TOP 1 1 yields a single 1 on a match and no row otherwise, so ExecuteScalar
                // returns null when the subject is free.
                String str = @"SELECT TOP 1 1 FROM dbo.CRM_OfficeProductStorageOutBill WHERE Subject=@Subject";
                if (billid!=null&&billid>0)
                {
                    str += " AND ID<>@BillID";
                }
                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(str))
                {
                    base.DbInstance.AddInParameter(cmd, "@Subject", DbType.String, subject);
                    // @BillID is added in both cases, but only the appended ID clause refers to
                    // it.
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    object state = base.DbInstance.ExecuteScalar(cmd);
                    return state != null && state != DBNull.Value;
                }
            }
            catch (CrmCustomException ex)
            {
                // Custom exceptions pass up untouched so their own messages and codes reach the
                // caller; only the two later handlers log and wrap.
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                // The wrapper keeps only the message; the full exception text exists only in the
                // log entry written just before.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Creates a bill and its product lines in one stored procedure call, with the lines sent
        /// as the XML string whose layout spCRM_OfficeProductStorageOutBillAdd defines. On success
        /// the new key is written into model.ID, so the caller's object is changed.
        /// </summary>
        public void Insert(OfficeProductStorageOutBillInfo model, string productxml)
        {
            try
            {
               
                    using (DbCommand cmd = base.DbInstance.GetStoredProcCommand(@"spCRM_OfficeProductStorageOutBillAdd"))
                    {
                        base.DbInstance.AddInParameter(cmd, "@Subject", DbType.String, model.Subject);
                        base.DbInstance.AddInParameter(cmd, "@ApplicantTime", DbType.DateTime, model.ApplicantTime);
                        base.DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, model.ApplicantTypeID);
                        base.DbInstance.AddInParameter(cmd, "@ApplicantDepartmentTypeID",DbType.String,model.ApplicantDepartmentTypeID);  
                        base.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, model.CreatorTypeID);
                        base.DbInstance.AddInParameter(cmd, "@Remark", DbType.String, model.Remark);
                        base.DbInstance.AddInParameter(cmd, "@ProductXML", DbType.String, productxml);

                        // This output parameter of size 4 receives the new bill's key, and its
                        // value can be read only after ExecuteNonQuery returns.
                        base.DbInstance.AddOutParameter(cmd, "@BillID", DbType.Int32, 4);
                        base.DbInstance.ExecuteNonQuery(cmd);
                        model.ID = Convert.ToInt32(base.DbInstance.GetParameterValue(cmd, "@BillID"));
                    }
                
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Counts every stock-out bill with no filter by state, user or date; count(ID) skips rows
        /// whose ID is null.
        /// </summary>
        public int SelectStorageOutBilltotal()
        {
            try
            {
                String str = @"select count(ID) from CRM_OfficeProductStorageOutBill";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(str))
                {
                    return Convert.ToInt32(base.DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Rewrites a bill's header fields and product lines, keyed by model.ID. The editor comes
        /// from userTypeId rather than from the model, and no creator is sent, so the stored
        /// creator is not part of this call.
        /// </summary>
        public void Update(string userTypeId,OfficeProductStorageOutBillInfo model, string productxml)
        {
            try
            {
              
                using (DbCommand cmd = base.DbInstance.GetStoredProcCommand(@"spCRM_OfficeProductStorageOutBillUpdate"))
                {
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, model.ID);
                    base.DbInstance.AddInParameter(cmd, "@Subject", DbType.String, model.Subject);
                    base.DbInstance.AddInParameter(cmd, "@ApplicantTime", DbType.DateTime, model.ApplicantTime);
                    base.DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, model.ApplicantTypeID);
                    base.DbInstance.AddInParameter(cmd, "@ApplicantDepartmentTypeID", DbType.String, model.ApplicantDepartmentTypeID);
                    base.DbInstance.AddInParameter(cmd, "@Remark", DbType.String, model.Remark);
                    base.DbInstance.AddInParameter(cmd, "@EditorTypeId", DbType.String, userTypeId);
                    // As in Insert, the full product list goes in as XML; how existing lines are
                    // merged or replaced is decided inside the procedure.
                    base.DbInstance.AddInParameter(cmd, "@ProductXML", DbType.String, productxml);

                    base.DbInstance.ExecuteNonQuery(cmd);

                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Removes bills, their product lines and their CRM_FullIndexTables rows in one batch,
        /// first putting back stock for each bill whose CheckState is 2. The IDs are joined into a
        /// comma list and written into the SQL text. An empty sequence gives IN (), which is not
        /// valid SQL, so the call then fails with a ProgramException.
        /// </summary>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                String idString = string.Join(",", billids);

                // The cursor walks each product line of the listed bills with CheckState 2 whose
                // product has a storage row. For each line the average price is Balance/Amount, or
                // 0 when Amount is 0, and both columns grow. With Amount 10, Balance 50 and 4
                // returned, the price is 5 and the row becomes Amount 14, Balance 70. This loop
                // runs before the DELETE statements because it reads the product lines they
                // remove, and STATIC makes the cursor read a snapshot of those rows.
                String sql = string.Format(@"
                        --先加库存
                        DECLARE @ProductTypeID VARCHAR(30) ,@Amount NUMERIC(18, 4) ,@Price NUMERIC(18,4)
                        DECLARE #CUR CURSOR STATIC
                        FOR SELECT b.ProductTypeID,b.Amount FROM dbo.CRM_OfficeProductStorageOutBill AS a
                            INNER JOIN CRM_OfficeProductStorageOutBill_Products AS b ON a.ID = b.BillID AND a.CheckState=2 AND a.ID IN ({0})
                            INNER JOIN Crm_OfficeProductStorage AS c ON b.ProductTypeID = c.ProductTypeID  
	                    OPEN #CUR
	                    FETCH NEXT FROM #CUR INTO @ProductTypeID,@Amount
	                    WHILE @@FETCH_STATUS=0
	                    BEGIN

                            --取出平均单价
			                SELECT @Price=ISNULL(Balance/NULLIF(Amount,0),0) FROM dbo.Crm_OfficeProductStorage WHERE ProductTypeID=@ProductTypeID;		

		                    UPDATE Crm_OfficeProductStorage SET Amount=Amount + @Amount,Balance=Balance + @Amount*@Price WHERE ProductTypeID=@ProductTypeID
		
		                    FETCH NEXT FROM #CUR INTO @ProductTypeID,@Amount
	                    END	
	                    CLOSE #CUR
	                    DEALLOCATE #CUR

                        DELETE dbo.CRM_OfficeProductStorageOutBill_Products WHERE BillID IN({0});
                        DELETE dbo.CRM_OfficeProductStorageOutBill WHERE ID IN({0});
                        DELETE FROM dbo.CRM_FullIndexTables WHERE CobjectType='OfficeProductStorageOutBill' AND CobjectId in({0})
                        ", idString);

                base.DbInstance.ExecuteNonQuery(CommandType.Text, sql);
               
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Reads one bill header with applicant, department, creator and editor names resolved by
        /// left joins, so a missing employee or department gives a null name rather than dropping
        /// the row. A null CheckState comes back as 0, and a null is returned when no bill has the
        /// ID. The LastModifyTime column here is the kind of value CanCheckOrSign compares against.
        /// </summary>
        public DataRow SelectSingle(int billid)
        {
            try
            {
                String sql = @"SELECT a.ID,
                                        a.Subject ,
                                        a.ApplicantTypeID,
                                        a.ApplicantDepartmentTypeID,
                                        a.ApplicantTime,
                                        a.Remark ,
                                        a.CreatorTypeID ,
                                        a.CreateTime ,
                                        a.LastModifyTime,
                                        Applicant.Name AS ApplicantName,
                                        dept.Name AS ApplicantDepartmentName,
                                        CreatorTypeId.Name AS CreatorName,
                                        ISNULL(a.CheckState,0) AS CheckState,a.EditorTypeId,ed.Name as EditorName
                                FROM    dbo.CRM_OfficeProductStorageOutBill AS a
                                LEFT JOIN dbo.CRM_Employee AS Applicant  ON a.ApplicantTypeID=Applicant.TypeID
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN dbo.CRM_Department AS dept ON a.ApplicantDepartmentTypeID=dept.TypeID
                                LEFT JOIN dbo.CRM_Employee AS CreatorTypeId ON a.CreatorTypeID=CreatorTypeId.TypeID
                                WHERE   a.ID =@BillID;";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    DataTable dt = base.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the bill's product lines joined to the commodity table for serial number, name
        /// and unit. ProductTypeID is renamed CommodityTypeID and Remark becomes Summary, so
        /// readers of the table must use those names. The left join keeps lines whose commodity is
        /// missing, with null name fields, and an unknown bill gives an empty table.
        /// </summary>
        public DataTable SelectProductList(int billid)
        {
            try
            {
                String sql = @"
                SELECT  a.ID ,
                        a.BillID ,
                        a.ProductTypeID AS CommodityTypeID ,
                        a.Amount ,
                        a.Remark AS Summary,
                        b.SerialNumber,
                        b.Name,
                        b.Unit
                FROM    dbo.CRM_OfficeProductStorageOutBill_Products AS a
                        LEFT JOIN dbo.CRM_Commodity AS b ON a.ProductTypeID = b.TypeID
                WHERE a.BillID=@BillID;
";
                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    return base.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// Returns one page of bills from spCRM_OfficeProductStorageOutBillList and stores the
        /// procedure's record count in filter.TotalCount, so the filter is both input and output.
        /// </summary>
        public DataTable SelectBillList(ListDataRange range,OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Keywords are cleaned with StringExt.ReplaceSqlInjectChar and written back
                    // into the filter, so the caller sees the changed value afterwards.
                    filter.Keywords = StringExt.ReplaceSqlInjectChar(filter.Keywords);
                }
                using (DbCommand cmd = base.DbInstance.GetStoredProcCommand(@"spCRM_OfficeProductStorageOutBillList"))
                {
                    base.DbInstance.AddInParameter(cmd, "@Range", DbType.Int32, range);
                    // The bill type is always the database string for OfficeProductStorageOutBill,
                    // whatever the filter holds.
                    base.DbInstance.AddInParameter(cmd, "@BillType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.OfficeProductStorageOutBill));
                    base.DbInstance.AddInParameter(cmd, "@ViewEmployeeTypeID", DbType.String, filter.CurrentUserTypeID);
                    base.DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords);
                    base.DbInstance.AddInParameter(cmd, "@CheckState", DbType.Int32, filter.CheckState);
                    base.DbInstance.AddInParameter(cmd, "@SignState", DbType.Int32, filter.SignState);
                    base.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    // When set, start bounds pass through ToMorning and end bounds through
                    // ToLateNight, while a null bound stays null; the applicant-time pair below
                    // follows the same rule.
                    base.DbInstance.AddInParameter(cmd, "StartCreateTime", DbType.DateTime, filter.StartCreateTime != null ? filter.StartCreateTime.Value.ToMorning() : filter.StartCreateTime);
                    base.DbInstance.AddInParameter(cmd, "EndCreateTime", DbType.DateTime, filter.EndCreateTime != null ? filter.EndCreateTime.Value.ToLateNight() : filter.EndCreateTime);
                    base.DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProductTypeID);
                    base.DbInstance.AddInParameter(cmd, "@DepartmentTypeID", DbType.String, filter.DepartmentTypeID);
                    base.DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, filter.ApplicantTypeID);
                    base.DbInstance.AddInParameter(cmd, "StartApplicantTime", DbType.DateTime, filter.StartApplicantTime != null ? filter.StartApplicantTime.Value.ToMorning() : filter.StartApplicantTime);
                    base.DbInstance.AddInParameter(cmd, "EndApplicantTime", DbType.DateTime, filter.EndApplicantTime != null ? filter.EndApplicantTime.Value.ToLateNight() : filter.EndApplicantTime);
                    base.DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, filter.ProductStyle);
                    base.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    base.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    base.DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = base.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The output value is read only after ExecuteDataSet has finished, because
                    // output parameters are filled once the command completes.
                    filter.TotalCount = Convert.ToInt32(base.DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Sets a bill's CheckState to the enum's integer value. With a null tran the update runs
        /// on its own; with a transaction it runs inside it, so the caller's commit or rollback
        /// decides whether the change stays.
        /// </summary>
        public void UpdateCheckState(DbTransaction tran, int billid, CheckStateType state)
        {
            try
            {
                String sql = @"UPDATE dbo.CRM_OfficeProductStorageOutBill SET CheckState=@CheckState WHERE ID=@BillID;";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "@CheckState", DbType.Int32, state);
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    if (tran == null)
                    {
                        base.DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        base.DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>判断能否审核或签字：单据自读取后是否被修改过
        /// </summary>
        /// <param name="typeID">单据ID</param>
        /// <param name="lastModifyDate">读取时单据的最后修改时间</param>
        /// <returns>0：表示未被修改，可以审核或签字 1：表示已经被修改过</returns>
        public int CanCheckOrSign(String typeID, DateTime? lastModifyDate)
        {
            try
            {
                // With a date given, the result is 0 only when the bill exists and DATEDIFF in
                // seconds between its LastModifyTime and the date is 0. Time inside one second is
                // therefore ignored: 10:15:30.200 against 10:15:30.900 gives 0, while 10:15:30.999
                // against 10:15:31.000 gives 1 because a second boundary lies between them.
                // Without a date, 0 needs the bill to exist with no LastModifyTime. A missing bill
                // yields 1 in both branches.
                string sql = @"
                   IF ISNULL(@LastModifyDate,'')<>''
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_OfficeProductStorageOutBill WHERE ID = @TypeID AND DATEDIFF(second,LastModifyTime,@LastModifyDate) = 0)
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
	                ELSE
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_OfficeProductStorageOutBill WHERE ID = @TypeID AND ISNULL(LastModifyTime,'') = '')
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
                ";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    // The ID is sent as a string and compared with the bill's ID column, so SQL
                    // Server converts it; a typeID that cannot convert fails there and surfaces as
                    // a ProgramException.
                    base.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeID);
                    base.DbInstance.AddInParameter(cmd, "@LastModifyDate", DbType.DateTime, lastModifyDate);
                    base.DbInstance.AddOutParameter(cmd, "@ErrorCode", DbType.Int32, 4);
                    base.DbInstance.ExecuteNonQuery(cmd);
                    // The code comes from the output parameter: 0 means unchanged since reading,
                    // and 1 covers both a changed bill and a missing one.
                    return Convert.ToInt32(base.DbInstance.GetParameterValue(cmd, "@ErrorCode"));
                }

            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }

        }







    }
}
