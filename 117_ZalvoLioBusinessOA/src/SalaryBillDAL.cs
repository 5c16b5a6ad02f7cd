/*
 * Stores and reads payroll bills imported from Excel. An import first writes a snapshot of which
 * Excel header maps to which CRM_SalaryBill data column. It then inserts one bill per named row,
 * all inside one transaction, and each bill points at that snapshot through TemplateIdSnapshot.
 * Reading joins the bills back to their snapshot rows, so each result row is keyed by the original
 * Excel headers. Deletes remove bills by month and filters, or remove everything together with the
 * snapshots the bills use. Database errors are logged and rethrown as ProgramException, while
 * CrmCustomException passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 工资单 DAL层（CRM_SalaryBill，导入时的列名快照在 CRM_TemplateSnapshot）
    /// </summary>
    public class SalaryBillDAL : CrmDalBase
    {
        /// <summary>
        /// 工资单可写入的数据列（SalaryBillInfo 的自定义字段和姓名、备注）
        /// </summary>
        private static readonly Regex DataColumn = new Regex(@"^(EmployeeName|Remark|ShortText[12]|Number([1-9]|[12][0-9]|30))$");

        /// <summary>
        /// 删除全部工资单
        /// </summary>
        public void RemoveAllSalaryBill()
        {
            try
            {
                // Snapshots used by bills are deleted first, because the subquery reads
                // CRM_SalaryBill, which the second statement then empties; both statements run in
                // one command.
                string sql = @"DELETE FROM CRM_TemplateSnapshot WHERE TemplatID IN (SELECT TemplateIdSnapshot FROM CRM_SalaryBill);
                               DELETE FROM CRM_SalaryBill";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除某年某月的工资单；condition 为人员姓名关键字，employeeTypeId 为人员，为空时不限
        /// </summary>
        public void RemoveSalaryBill(int year, int month, string condition, string employeeTypeId)
        {
            try
            {
                string sql = @"DELETE FROM CRM_SalaryBill WHERE SalaryTime >= @SalaryStart AND SalaryTime < @SalaryEnd
                               AND (@EmployeeName IS NULL OR EmployeeName LIKE @EmployeeName)
                               AND (@EmployeeTypeId IS NULL OR EmployeeTypeId = @EmployeeTypeId)";
                // The month range is half-open, from day 1 of the month up to day 1 of the next,
                // so month 12 rolls into month 1 of the following year through AddMonths. A month
                // outside 1 to 12 throws here and ends as a ProgramException.
                DateTime start = new DateTime(year, month, 1);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "SalaryStart", DbType.DateTime, start);
                    DbInstance.AddInParameter(cmd, "SalaryEnd", DbType.DateTime, start.AddMonths(1));
                    // A blank name filter becomes NULL, which the IS NULL test turns into no
                    // filter. Otherwise the trimmed keyword may match anywhere in the name.
                    // employeeTypeId works the same way but needs an exact match.
                    DbInstance.AddInParameter(cmd, "EmployeeName", DbType.String, string.IsNullOrWhiteSpace(condition) ? null : string.Format("%{0}%", condition.Trim()));
                    DbInstance.AddInParameter(cmd, "EmployeeTypeId", DbType.String, string.IsNullOrWhiteSpace(employeeTypeId) ? null : employeeTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工资单：当前用户导入的或本人的工资单，按工资年月倒序分页（pageindex 从1开始）；
        /// 每行为 导入时的Excel列名 -> 值
        /// </summary>
        public ListAndTotalCount<SalaryBillRow> GetSalaryBillList(SalaryBillListFilter filter, string currentTypeId)
        {
            try
            {
                // One filter text serves three statements, so the count, the page and the snapshot
                // lookup all see the same bills. Only bills the current user created, or that
                // belong to that user, are visible. Each NULL parameter disables its own test, and
                // the date bounds are inclusive.
                string where = @" FROM CRM_SalaryBill b LEFT JOIN CRM_Employee e ON e.TypeID = b.EmployeeTypeId
                                  WHERE (b.CreatorTypeId = @CurrentTypeId OR b.EmployeeTypeId = @CurrentTypeId)
                                  AND (@TypeID IS NULL OR b.EmployeeTypeId = @TypeID)
                                  AND (@SalaryStartDate IS NULL OR b.SalaryTime >= @SalaryStartDate)
                                  AND (@SalaryEndDate IS NULL OR b.SalaryTime <= @SalaryEndDate)
                                  AND (@DepartmentID IS NULL OR e.Department LIKE @DepartmentID)
                                  AND (@EmployeeName IS NULL OR b.EmployeeName LIKE @EmployeeName)
                                  AND (@CreatStartDate IS NULL OR b.CreateTime >= @CreatStartDate)
                                  AND (@CreatEndDate IS NULL OR b.CreateTime <= @CreatEndDate)";
                // Without pagesize everything is one page; without pageindex the first page is
                // used.
                int pageSize = filter.pagesize ?? int.MaxValue;
                int pageIndex = filter.pageindex ?? 1;
                // The result has three tables. The first is the total count. The second is the
                // requested page, numbered by ROW_NUMBER with the newest salary month first and Id
                // breaking ties. The third holds the snapshot rows of every matching bill, not
                // just this page, in insertion order.
                string sql = "SELECT COUNT(*)" + where + @";
                              SELECT * FROM (SELECT b.*, ROW_NUMBER() OVER (ORDER BY b.SalaryTime DESC, b.Id DESC) AS RowNo" + where + @") t
                              WHERE t.RowNo > @RowStart AND t.RowNo <= @RowEnd ORDER BY t.RowNo;
                              SELECT s.TemplatID, s.ColuName, s.ColuDataName FROM CRM_TemplateSnapshot s
                              WHERE s.TemplatID IN (SELECT b.TemplateIdSnapshot" + where + ") ORDER BY s.ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "CurrentTypeId", DbType.String, currentTypeId);
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, string.IsNullOrWhiteSpace(filter.TypeID) ? null : filter.TypeID);
                    DbInstance.AddInParameter(cmd, "SalaryStartDate", DbType.DateTime, filter.SalaryStartDate);
                    DbInstance.AddInParameter(cmd, "SalaryEndDate", DbType.DateTime, filter.SalaryEndDate);
                    // Department matches by prefix, so a department id matches its own rows and
                    // those of any id that starts with it.
                    DbInstance.AddInParameter(cmd, "DepartmentID", DbType.String, string.IsNullOrWhiteSpace(filter.DepartmentID) ? null : filter.DepartmentID + "%");
                    DbInstance.AddInParameter(cmd, "EmployeeName", DbType.String, string.IsNullOrWhiteSpace(filter.EmployeeName) ? null : string.Format("%{0}%", filter.EmployeeName.Trim()));
                    DbInstance.AddInParameter(cmd, "CreatStartDate", DbType.DateTime, filter.CreatStartDate);
                    DbInstance.AddInParameter(cmd, "CreatEndDate", DbType.DateTime, filter.CreatEndDate);
                    // The row bounds are computed as long because pageIndex times int.MaxValue
                    // would overflow int. Page 3 with size 20 gives RowStart 40 and RowEnd 60,
                    // which returns RowNo 41 to 60.
                    DbInstance.AddInParameter(cmd, "RowStart", DbType.Int64, (long)(pageIndex - 1) * pageSize);
                    DbInstance.AddInParameter(cmd, "RowEnd", DbType.Int64, (long)pageIndex * pageSize);
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    return ToSalaryBillRows(Convert.ToInt32(ds.Tables[0].Rows[0][0]), ds.Tables[1], ds.Tables[2]);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工资单行：工资年月，再按该行导入时的快照把数据列换回 Excel 列名
        /// </summary>
        private static ListAndTotalCount<SalaryBillRow> ToSalaryBillRows(int totalCount, DataTable bills, DataTable snapshots)
        {
            ListAndTotalCount<SalaryBillRow> result = new ListAndTotalCount<SalaryBillRow>();
            result.TotalCount = totalCount;
            foreach (DataRow bill in bills.Rows)
            {
                SalaryBillRow row = new SalaryBillRow();
                // SalaryTime is shown as year-month text; a null month leaves the key out.
                if (bill["SalaryTime"] != DBNull.Value)
                {
                    row.item["SalaryTime"] = Convert.ToDateTime(bill["SalaryTime"]).ToString("yyyy-MM");
                }
                // Snapshot rows are matched by template id through DataTable.Select. Single quotes
                // are doubled so the id stays one string literal in the filter expression.
                foreach (DataRow snap in snapshots.Select(string.Format("TemplatID = '{0}'", Convert.ToString(bill["TemplateIdSnapshot"]).Replace("'", "''"))))
                {
                    string dataColumn = Convert.ToString(snap["ColuDataName"]);
                    // Only data columns present in the result are mapped, and each value is stored
                    // under its Excel header.
                    if (bills.Columns.Contains(dataColumn))
                    {
                        row.item[Convert.ToString(snap["ColuName"])] = Convert.ToString(bill[dataColumn]);
                    }
                }
                result.List.Add(row);
            }
            return result;
        }

        /// <summary>
        /// 保存导入的工资单：按快照把每个 Excel 列写入其数据列，按姓名找到人员；
        /// 姓名为空的行不导入。noTypeIdTable 为导入的人员（name, typeid，找不到人员时 typeid 为空）
        /// </summary>
        public bool SaveSalaryBill(DataTable xlstable, List<TemplateSnapshot> snaplist, string employeeNameExcelCol, List<ConstDefineCustomSettingInfo> fieldslist, string creatorTypeId, int? tempid, DateTime salaryMonth, out DataTable noTypeIdTable, out int icout)
        {
            noTypeIdTable = new DataTable();
            noTypeIdTable.Columns.Add("name", typeof(string));
            noTypeIdTable.Columns.Add("typeid", typeof(string));
            icout = 0;
            // The name column is required because employees are found by name. The check runs
            // before any connection is opened.
            if (string.IsNullOrEmpty(employeeNameExcelCol))
            {
                throw new BusinessException("导入的数据中没有人员姓名列");
            }
            // BuildInsertSql validates every snapshot entry and throws on an empty list. So
            // snaplist[0] below exists, and a bad template fails before anything is written.
            string insertSql = BuildInsertSql(snaplist);
            // Every bill in this import points at the template id of the first snapshot entry.
            string snapshotId = snaplist[0].TemplatID;

            // The connection and transaction are handled by hand so the snapshot rows and every
            // bill commit together or not at all; finally closes the connection on every path.
            DbConnection conn = DbInstance.CreateConnection();
            conn.Open();
            DbTransaction tran = conn.BeginTransaction();
            try
            {
                // Snapshot rows are inserted first in the same transaction, so no bill can
                // reference a snapshot that was rolled back.
                foreach (TemplateSnapshot snap in snaplist)
                {
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand("INSERT INTO CRM_TemplateSnapshot(TemplatID,ColuName,ColuDataName,Remark) VALUES(@TemplatID,@ColuName,@ColuDataName,@Remark)"))
                    {
                        DbInstance.AddInParameter(cmd, "TemplatID", DbType.String, snap.TemplatID);
                        DbInstance.AddInParameter(cmd, "ColuName", DbType.String, snap.ColuName);
                        DbInstance.AddInParameter(cmd, "ColuDataName", DbType.String, snap.ColuDataName);
                        DbInstance.AddInParameter(cmd, "Remark", DbType.String, snap.Remark);
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                }

                foreach (DataRow dr in xlstable.Rows)
                {
                    // Rows with a blank name are skipped and not counted.
                    string name = Convert.ToString(dr[employeeNameExcelCol]).Trim();
                    if (name.Length == 0)
                    {
                        continue;
                    }
                    string typeId;
                    // TOP 1 without ORDER BY takes one employee with this exact name. No match
                    // gives null, which Convert.ToString turns into empty text.
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT TOP 1 TypeID FROM CRM_Employee WHERE Name=@Name"))
                    {
                        DbInstance.AddInParameter(cmd, "Name", DbType.String, name);
                        typeId = Convert.ToString(DbInstance.ExecuteScalar(cmd, tran));
                    }
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(insertSql))
                    {
                        // An unknown employee is stored with a NULL EmployeeTypeId, and the row is
                        // still imported.
                        DbInstance.AddInParameter(cmd, "EmployeeTypeId", DbType.String, typeId.Length == 0 ? null : typeId);
                        DbInstance.AddInParameter(cmd, "SalaryTime", DbType.DateTime, salaryMonth);
                        DbInstance.AddInParameter(cmd, "UseTemplateId", DbType.Int32, tempid);
                        DbInstance.AddInParameter(cmd, "TemplateIdSnapshot", DbType.String, snapshotId);
                        DbInstance.AddInParameter(cmd, "CreateTime", DbType.DateTime, DateTime.Now);
                        DbInstance.AddInParameter(cmd, "CreatorTypeId", DbType.String, creatorTypeId);
                        for (int i = 0; i < snaplist.Count; i++)
                        {
                            // Values are read by Excel header, so a snapshot header missing from
                            // the sheet throws and rolls back the whole import. Parameter p plus i
                            // lines up with the i-th data column added by BuildInsertSql.
                            object value = ToColumnValue(snaplist[i].ColuDataName, dr[snaplist[i].ColuName]);
                            // Number columns are sent as decimal, all others as strings.
                            DbInstance.AddInParameter(cmd, "p" + i, snaplist[i].ColuDataName.StartsWith("Number") ? DbType.Decimal : DbType.String, value);
                        }
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                    // Each imported row is reported with its resolved typeid, which is empty when
                    // no employee matched, and is counted in icout.
                    noTypeIdTable.Rows.Add(name, typeId);
                    icout++;
                }
                tran.Commit();
                return true;
            }
            catch (CrmCustomException)
            {
                // Every failure rolls back all the snapshot and bill rows of this import.
                tran.Rollback();
                throw;
            }
            catch (DbException dbEx)
            {
                tran.Rollback();
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                tran.Rollback();
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// 工资单插入语句：固定列加上快照中的数据列（只允许工资单的数据列），值为参数 @p0、@p1...
        /// </summary>
        private static string BuildInsertSql(List<TemplateSnapshot> snaplist)
        {
            if (snaplist == null || snaplist.Count == 0)
            {
                throw new BusinessException("工资单模板没有可导入的列");
            }
            // The six fixed columns come first, followed by one column per snapshot entry in list
            // order.
            StringBuilder columns = new StringBuilder("EmployeeTypeId,SalaryTime,UseTemplateId,TemplateIdSnapshot,CreateTime,CreatorTypeId");
            StringBuilder values = new StringBuilder("@EmployeeTypeId,@SalaryTime,@UseTemplateId,@TemplateIdSnapshot,@CreateTime,@CreatorTypeId");
            for (int i = 0; i < snaplist.Count; i++)
            {
                // ColuDataName is pasted into the SQL text, so it must match DataColumn:
                // EmployeeName, Remark, ShortText1, ShortText2 or Number1 to Number30. Anything
                // else, or null, throws.
                if (snaplist[i].ColuDataName == null || !DataColumn.IsMatch(snaplist[i].ColuDataName))
                {
                    throw new BusinessException(string.Format("工资单模板的列“{0}”没有对应的工资单数据列", snaplist[i].ColuName));
                }
                // For entries Number1 then EmployeeName, the column list ends with
                // ,Number1,EmployeeName and VALUES ends with ,@p0,@p1.
                columns.Append(",").Append(snaplist[i].ColuDataName);
                values.Append(",@p").Append(i);
            }
            return string.Format("INSERT INTO CRM_SalaryBill({0}) VALUES({1})", columns, values);
        }

        /// <summary>
        /// 单元格值：数值列空白为 null，非数字报错；文本列去掉首尾空白
        /// </summary>
        private static object ToColumnValue(string dataColumn, object cell)
        {
            // Null and DBNull cells give empty text.
            string text = Convert.ToString(cell).Trim();
            if (!dataColumn.StartsWith("Number"))
            {
                // Text columns keep the trimmed text, even when it is empty.
                return text;
            }
            if (text.Length == 0)
            {
                // A blank number cell is stored as NULL.
                return null;
            }
            decimal number;
            // Invariant culture with NumberStyles.Number accepts a sign, a dot as the decimal
            // point and commas as thousands separators. So 1,234.50 gives 1234.50, while 1.234,50
            // fails. A failure throws a BusinessException that aborts the import.
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                throw new BusinessException(string.Format("“{0}”不是数字", text));
            }
            return number;
        }
    }
}
