/*
 * Turns every CRM_Schedule row into a full-text index row. DataHandle counts the table, fetches it
 * in ascending ID pages through GetList and hands each row to ProcessData. ProcessData appends to
 * the inherited dataTemp and calls Save2DB whenever maxBatchRow rows are held, and a final Save2DB
 * writes the remainder. The index content is the subject plus the Content column, and
 * GetFullSearchSql returns the same columns for one TypeID.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Frame.Service.Logging;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.FullIndex
{
    public class ScheduleDAL : DALBase
    {
        public ScheduleDAL(string con)
            : base(con)
        {
            // Each query returns up to 200 rows, and a flush comes at 5000 buffered rows, which
            // equals 25 full pages.
            this.PageSize = 200;
            this.maxBatchRow = 5000;
        }
        private int TotalCount()
        {
            // The count is unfiltered, matching GetList.
            using (System.Data.Common.DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_Schedule"))
            {
                return System.Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // For page 1 the inner query is TOP 0, so the outer query returns the 200 lowest IDs.
            string sql = string.Format(@"
                select 
	                top {0}
	                TypeID,Subject,CreateDate,ModifyDate,Content,creatortypeid
                from 
	                CRM_Schedule
                where
	                ID not in(
		                select top {1} ID from CRM_Schedule order by id asc
	                ) order by id asc
            ", pageSize, (pageIndex - 1) * pageSize);

            using (System.Data.Common.DbCommand dbCmd = db.GetSqlStringCommand(sql))
            {

                DataSet result = db.ExecuteDataSet(dbCmd);
                return result.Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            DataRow dr = dataTemp.NewRow();
            dr["Title"] = row["Subject"];
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Schedule);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
            // WriteTime is the local time of processing, while LastUpdateTime copies the source
            // ModifyDate.
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(buffer, row);
            dr["CreatorTypeId"] = row["creatortypeid"];
            dataTemp.Rows.Add(dr);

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
                int count = TotalCount();
                // The page count is rounded up: 5250 rows give 26 full pages plus 1 for the last
                // 50.
                int pageCount = count / PageSize;

                if (count % PageSize != 0)
                    pageCount += 1;

                for (int i = 1; i <= pageCount; i++)
                {
                    DataTable table = GetList(i, PageSize);
                    foreach (DataRow dr in table.Rows)
                    {
                        ProcessData(dr);
                    }
                }
                // This flushes the rows left after the last threshold flush.
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and false is returned.
                Log.Error("填充日程数据出错："+ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 构造全文索引
        /// </summary>
        public static String FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The shared buffer is cleared, then Subject, a U+0001 separator and Content passed
            // through ClearHtml are written.
            buffer.Clear();
            String subject = row.ReadString("Subject");
            String content = row.ReadString("Content");
            buffer.Append(subject);
            buffer.Append('\u0001');
            buffer.Append(content.ClearHtml());

            return buffer.ToString();
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetFullSearchSql()
        {
            return @"                  
                select 
	                TypeID,Subject,CreateDate,ModifyDate,Content,creatortypeid
                from 
	                CRM_Schedule
                    where TypeID=@TypeID
                ";
        }
    }
}
