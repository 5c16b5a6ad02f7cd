/*
 * Copies every row of CRM_Interunit into the shared full-text table as InterUnit entries.
 * DataHandle counts the rows, reads them a page at a time in ascending ID order, and maps each row
 * through ProcessData into the base-class table dataTemp. Whenever maxBatchRow rows have built up
 * it calls Save2DB, and it calls Save2DB once more at the end. FillFullSearchContent builds the
 * searchable text, and GetFullSearchSql returns a one-record query with the same column list.
 */
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Service.Logging;
using ZalvoLio.Model;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace ZalvoLio.FullIndex
{
    public class InterunitDAL : DALBase
    {

        public InterunitDAL(string con)
            : base(con)
        {

        }

        private int TotalCount()
        {
            // The count has no filter, matching GetList, so the page count covers every row
            // GetList can return.
            using (DbCommand dbCmd = db.GetSqlStringCommand("select count(0) from CRM_Interunit"))
            {

                return Convert.ToInt32(db.ExecuteScalar(dbCmd));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {

            // The page is emulated with TOP plus NOT IN. For example, page 3 with pageSize 20
            // skips the first 40 IDs in ascending order and takes the next 20. On page 1 the
            // subquery is TOP 0, which excludes nothing.
            using (DbCommand dbCmd = db.GetSqlStringCommand(@"
                select 
	                top " + pageSize + @"
	                TypeID,Name, SerialNumber, [Description], Telephone, Fax, Email, FullAddress,CreateDate,ModifyDate,CreatorTypeId,InterunitNamePy
                from 
	                CRM_Interunit
                where
	                ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_Interunit order by id asc
	                ) order by id asc
            "))
            {

                return db.ExecuteDataSet(dbCmd).Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            DataRow newRow = dataTemp.NewRow();
            // The lower-case column names still resolve, because DataRow lookups by name fall back
            // to a case-insensitive match.
            newRow["Title"] = row["name"];
            newRow["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.InterUnit);
            // The index entry is keyed by TypeID, not by ID. GetFullSearchSql looks up a single
            // record by the same column.
            newRow["CobjectId"] = row["TypeID"];
            newRow["CobjectCreateTime"] = row["CreateDate"];
            newRow["WriteTime"] = DateTime.Now;
            newRow["LastUpdateTime"] = row["ModifyDate"];
            newRow["IndexContent"] = FillFullSearchContent(buffer, row);
            newRow["CreatorTypeId"] = row["creatortypeid"];
            dataTemp.Rows.Add(newRow);
            // Once dataTemp reaches maxBatchRow rows, the pending changes are accepted and the
            // batch is handed to Save2DB, so a large table is written in several batches.
            if (dataTemp.Rows.Count >= maxBatchRow)
            {
                dataTemp.AcceptChanges();
                Save2DB();
            }
        }

        public override bool DataHandle()
        {
            try
            {
                int totalCount = TotalCount();
                //计算总页数
                int pageCount = totalCount / PageSize;
                // The page count rounds up. For example, 45 rows with PageSize 20 gives 45/20 = 2
                // plus 1 for the remainder of 5, so 3 pages. With 0 rows the loop does not run.
                if (totalCount % PageSize != 0)
                {
                    pageCount++;
                }

                for (int i = 1; i <= pageCount; i++)
                {
                    foreach (DataRow row in GetList(i, PageSize).Rows)
                    {
                        ProcessData(row);
                    }
                }


                // This saves whatever is left after the last full batch.
                Save2DB();
                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and turned into false, so the calling task does not
                // fault.
                Log.Error("填充客户数据出错：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据数据行返回索引内容
        /// </summary>
        /// <returns></returns>
        public static string FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The buffer is cleared before use, so one buffer can be reused across rows. The
            // returned string is a copy of its contents.
            buffer.Clear();
            //标题
            string title = row.ReadString("Name");
            //电话
            string phone = row.ReadString("Telephone");
            //Email
            string email = row.ReadString("Email");

            string fax = row.ReadString("Fax");

            string fullAddress = row.ReadString("FullAddress");

            string interunitNamePy = row.ReadString("InterunitNamePy");
            //概要
            buffer.Append(title);
            buffer.Append((char)1);
            buffer.Append(row.ReadString("SerialNumber"));
            buffer.Append((char)1);
            buffer.Append(row.ReadString("Description"));
            // The title, serial number and description are always separated by char 1. The
            // optional fields follow with commas and are skipped when blank. For example, name
            // "A", serial "S1", description "D", phone "123" and a blank fax produce A, char 1,
            // S1, char 1, D, then ",123".
            if (!string.IsNullOrWhiteSpace(phone))
            {
                buffer.Append(",");
                buffer.Append(phone);
            }
            if (!string.IsNullOrWhiteSpace(fax))
            {
                buffer.Append(",");
                buffer.Append(fax);
            }
            if (!string.IsNullOrWhiteSpace(email))
            {
                buffer.Append(",");
                buffer.Append(email);
            }
            if (!string.IsNullOrWhiteSpace(fullAddress))
            {
                buffer.Append(",");
                buffer.Append(fullAddress);
            }
            if (!string.IsNullOrWhiteSpace(interunitNamePy))
            {
                buffer.Append(",");
                buffer.Append(interunitNamePy);
            }
            return buffer.ToString();
        }

        public static string GetFullSearchSql()
        {
            return @"select TypeID,Name, SerialNumber, [Description], Telephone, Fax, Email, FullAddress,CreateDate,ModifyDate,CreatorTypeId,InterunitNamePy
                from  CRM_Interunit where TypeID=@TypeID
                ";
        }


    }
}
