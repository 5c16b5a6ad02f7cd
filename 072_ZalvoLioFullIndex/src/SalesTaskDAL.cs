/*
 * Turns every CRM_SalesTask row into a full-text index row. DataHandle counts the table, reads it
 * in ascending ID pages via GetList and sends each row to ProcessData. ProcessData adds to the
 * inherited dataTemp and calls Save2DB once maxBatchRow rows are held, and one more Save2DB
 * follows the last page. GetFullSearchSql gives the same columns for one TypeID.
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
    public class SalesTaskDAL : DALBase
    {
        /// <summary>
        /// PageSize and maxBatchRow are not set here, so DALBase values apply.
        /// </summary>
        public SalesTaskDAL(string con)
            : base(con)
        {

        }
        private int TotalCount()
        {
            // The count is unfiltered, matching GetList's unfiltered paging.
            using (System.Data.Common.DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_SalesTask"))
            {
                return System.Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // The query skips the (pageIndex - 1) * pageSize lowest IDs: page 4 at 200 per page
            // skips 600 and returns the next 200.
            string sql = string.Format(@"
                select 
	                top {0}
	                TypeID,Subject,CreateDate,ModifyDate,Description,creatortypeid
                from 
	                CRM_SalesTask
                where
	                ID not in(
		                select top {1} ID from CRM_SalesTask order by id asc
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
            // Records are tagged with CrmBizObjectType.Opportunity, so index rows from this table
            // carry that object type.
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Opportunity);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(buffer, row);
            dr["CreatorTypeId"] = row["creatortypeid"];
            dataTemp.Rows.Add(dr);

            // The count is checked after each add, so a flush happens the moment the buffer
            // reaches maxBatchRow.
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
                // The page count is rounded up: 199 rows at 200 per page give 0 full pages plus 1.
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
                // Only the message is logged, and false signals that the fill stopped partway or
                // never started.
                Log.Error("填充销售跟单数据出错："+ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 构造全文索引
        /// </summary>
        public static String FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The content is Subject, a U+0001 separator, then Description passed through
            // ClearHtml. The buffer is cleared first because it is shared across rows.
            buffer.Clear();
            String title = row.ReadString("Subject");
            String description = row.ReadString("Description");


            buffer.Append(title);
            buffer.Append('\u0001');
            buffer.Append(description.ClearHtml());
           
            return buffer.ToString();
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetFullSearchSql()
        {
            return @"                  
                select 
	                TypeID,Subject,CreateDate,ModifyDate,Description,creatortypeid
                from 
	                CRM_SalesTask
                    where TypeID=@TypeID
                ";
        }
    }
}
