/*
 * Builds full-text index rows for activity records. DataHandle counts the CRM_Activity rows whose
 * Status is not 'Veto History', then reads them page by page in ascending ID order. ProcessData
 * turns each source row into a row of the dataTemp table inherited from DALBase, using
 * FillFullSearchContent for the searchable text. It hands dataTemp to Save2DB whenever maxBatchRow
 * rows are buffered, and DataHandle flushes whatever is left at the end. The static
 * FillFullSearchContent and GetFullSearchSql use no instance state.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using ZalvoLio.Frame.Service.Logging;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.FullIndex
{
    public class ActivityDAL : DALBase
    {
        public ActivityDAL(string con)
            : base(con) 
        {
            // These run after the DALBase constructor has already built dataTemp. They shrink the
            // base defaults to 200 rows per page and 5000 buffered rows per flush.
            this.PageSize = 200;
            this.maxBatchRow = 5000;
        }

        private int TotalCount()
        {
            using ( DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_Activity WHERE Status<>'Veto History'"))
            {
                return Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // Skips the first (pageIndex - 1) * pageSize qualifying IDs and takes the next
            // pageSize. For page 1 the inner query is TOP 0, so nothing is excluded. Example: page
            // 3 with size 200 excludes the first 400 IDs and returns the 401st to 600th.
            using (DbCommand dbCommand = db.GetSqlStringCommand(@"
                select 
	                top " + pageSize + @"
	                *
                from 
	                CRM_Activity 
                where
	                ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_Activity WHERE Status<>'Veto History' order by id asc
	                ) and Status<>'Veto History' order by id asc
            "))
            {
                return db.ExecuteDataSet(dbCommand).Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            // Only the columns set below are filled; ParentId and StyleTypeID stay DBNull for
            // activities.
            DataRow dr = dataTemp.NewRow();

            dr["Title"] = row["Subject"];
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Activity);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(buffer, row);
            // The lowercase name still finds the CreatorTypeId column, because DataTable column
            // lookup falls back to a case-insensitive match.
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

                // Rounds up. Example: 450 rows / 200 = 2 with remainder 50, so pageCount becomes 3
                // and the last page holds 50 rows.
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
                // Batches already flushed by ProcessData stay in the index table; only the message
                // is logged and false is returned.
                Log.Error("填充活动数据出错：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 填充全文索引列
        /// </summary>
        public static string FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The buffer is shared by every call on one instance, so it is emptied first to keep
            // the previous record's text out.
            buffer.Clear();

            string Subject = row.ReadString("Subject");
            string description = row.ReadString("description");

            buffer.Append(Subject);
            // Character code 1 separates the subject from the description text.
            buffer.Append('\x0001');
            buffer.Append(description.ClearHtml());
            return buffer.ToString();
        }

        /// <summary>
        /// 返回获取全文检索数据所用的查询语句
        /// </summary>
        public static string GetFullSearchSql()
        {
            // Selects one activity by the @TypeID parameter, with no Status filter, unlike the
            // paged queries.
            string sql = @"select * from CRM_Activity  where TypeID=@TypeID
                ";

            return sql;
        }
    }
}
