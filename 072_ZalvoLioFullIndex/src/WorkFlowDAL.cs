/*
 * Turns every WF_Instance row into a full-text index row whose content is only the subject.
 * DataHandle counts the table, reads it in ascending ID pages through GetList and sends each row
 * to ProcessData. ProcessData appends to the inherited dataTemp and calls Save2DB whenever
 * maxBatchRow rows are held, and a last Save2DB follows the final page. GetFullSearchSql selects
 * the same columns for one TypeID.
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
    public class WorkFlowDAL : DALBase
    {
        /// <summary>
        /// Paging size and flush threshold stay at their DALBase values.
        /// </summary>
        public WorkFlowDAL(string con)
            : base(con)
        {

        }
        private int TotalCount()
        {
            using (System.Data.Common.DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.WF_Instance"))
            {
                return System.Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // The skip subquery and the outer query order by the same id, so consecutive pages do
            // not overlap while the rows stay unchanged. Page 2 at 200 per page returns the 201st
            // to 400th IDs.
            string sql = string.Format(@"
                select 
	                top {0}
	                TypeID,Subject,CreateDate,ModifyDate,creatortypeid
                from 
	                WF_Instance
                where
	                ID not in(
		                select top {1} ID from WF_Instance order by id asc
	                )  order by id asc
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
            // Rows are tagged with the WorkFlow object type, and Title and IndexContent both start
            // from Subject.
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.WorkFlow);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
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
                // The page count is rounded up: 600 rows at 200 per page give exactly 3 pages,
                // with no extra page.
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
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and false is returned.
                Log.Error("填充工作流数据出错："+ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 构造全文索引
        /// </summary>
        public static String FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            buffer.Clear();
            // The content is the subject followed by one U+0001, so a subject S gives S plus a
            // trailing separator.
            string title = row.ReadString("Subject");
            
            buffer.Append(title);
            buffer.Append('\u0001');
            return buffer.ToString();
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetFullSearchSql()
        {
            // This matches the GetList columns, filtered by @TypeID.
            return @"                  
                select 
	                TypeID,Subject,CreateDate,ModifyDate,creatortypeid
                from 
	                WF_Instance

                    where TypeID=@TypeID
                ";
        }
    }
}
