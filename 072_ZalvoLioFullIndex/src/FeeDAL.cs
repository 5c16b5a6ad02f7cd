/*
 * Builds full-text index rows for fee records from CRM_Fee, skipping rows whose Status is 'Veto
 * History'. DataHandle pages through the qualifying rows in ascending ID order. ProcessData
 * converts each one into a dataTemp row, with FillFullSearchContent joining the subject and
 * description. Save2DB in DALBase writes the buffered rows whenever maxBatchRow is reached and
 * once after the last page. If any step throws, the error is logged and false is returned, and
 * batches written before that remain in the index table.
 */
using System;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using ZalvoLio.Frame.Service.Logging;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.FullIndex
{
    public class FeeDAL : DALBase
    {
        public FeeDAL(string con)
            : base(con)
        {
            // 200 rows per page and 5000 rows per flush, applied after the base constructor has
            // created dataTemp.
            this.PageSize = 200;
            this.maxBatchRow = 5000;
        }

        private int TotalCount()
        {
            using (DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_Fee WHERE Status<>'Veto History'"))
            {
                return Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // Selects only the columns the mapping needs. ID is still used for paging, even though
            // TypeID is what gets indexed. Page 1 runs TOP 0 in the subquery, so it starts at the
            // first qualifying row.
            using (DbCommand dbCommand = db.GetSqlStringCommand(@"
                select 
	                top " + pageSize + @"
	                TypeID,Subject,CreateDate,ModifyDate,description,CreatorTypeId
                from 
	                CRM_Fee
                where
	                ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_Fee WHERE Status<>'Veto History' order by id asc
	                ) and Status<>'Veto History' order by id asc
            "))
            {
                return db.ExecuteDataSet(dbCommand).Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            DataRow dr = dataTemp.NewRow();

            dr["Title"] = row["Subject"];
            // Fee rows are indexed under the Cost object type.
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Cost);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(buffer, row);
            // Matches CreatorTypeId through DataTable's case-insensitive column lookup. ParentId
            // and StyleTypeID are left DBNull.
            dr["CreatorTypeId"] = row["creatortypeid"];

            dataTemp.Rows.Add(dr);

            //分批提交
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

                // Example: 1000 rows / 200 = 5 with no remainder, so exactly 5 pages and no extra
                // one.
                int pageCount = totalCount / PageSize;

                if (totalCount % PageSize != 0)
                {
                    pageCount++;
                }

                for (int i = 1; i <= pageCount; i++)
                {
                    foreach (DataRow item in GetList(i, PageSize).Rows)
                    {
                        ProcessData(item);
                    }
                }

                //最后一次提交
                dataTemp.AcceptChanges();
                Save2DB();

                return true;
            }
            catch (Exception e)
            {
                Log.Error("填充费用数据出错：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 填充全文索引列
        /// </summary>
        public static string FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            buffer.Clear();

            string Subject = row.ReadString("Subject");
            string description = row.ReadString("description");

            buffer.Append(Subject);
            // Character code 1 separates the two fields; description passes through ClearHtml and
            // the subject does not.
            buffer.Append('\x0001');
            buffer.Append(description.ClearHtml());
            return buffer.ToString();
        }

        /// <summary>
        /// 返回获取全文检索数据所用的查询语句
        /// </summary>
        public static string GetFullSearchSql()
        {
            // Same columns for a single fee chosen by @TypeID, without the Status filter the paged
            // queries apply.
            string sql = @"                select 
	                TypeID,Subject,CreateDate,ModifyDate,description,CreatorTypeId
                from 
	                CRM_Fee

                    where TypeID=@TypeID
                ";

            return sql;
        }
    }
}
