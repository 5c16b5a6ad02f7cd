/*
 * Turns contract rows not marked 'Veto History' into full-text index rows. DataHandle counts those
 * rows and reads them page by page in ascending ID order through GetList. ProcessData appends one
 * row per record to the inherited dataTemp table and calls Save2DB whenever the table holds
 * maxBatchRow rows; DataHandle calls Save2DB once more after the last page. The static
 * FillFullSearchContent and GetFullSearchSql let the same content be built for one contract
 * fetched by TypeID.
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
    public class ContractDAL : DALBase
    {
        public ContractDAL(string con)
            : base(con)
        {
            // Each query returns up to 200 rows, and dataTemp is flushed once it reaches 5000
            // rows.
            this.PageSize = 200;
            this.maxBatchRow = 5000;
        }
        private int TotalCount()
        {
            // The count uses the same SignStatus filter as GetList, so it covers the rows being
            // paged.
            using (System.Data.Common.DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_ContractManage WHERE SignStatus<>'Veto History'"))
            {
                return System.Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // Skip-and-take paging: page 3 of size 200 skips the first 400 IDs and takes the next
            // 200. Page 1 formats TOP 0 in the subquery and skips nothing.
            string sql = string.Format(@"
                select 
	                top {0}
	                TypeID,Subject,CreateDate,ModifyDate,ContractItem,CreatorTypeId
                from 
	                CRM_ContractManage
                where
	                ID not in(
		                select top {1} ID from CRM_ContractManage WHERE SignStatus<>'Veto History' order by id asc
	                ) and SignStatus<>'Veto History' order by id asc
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
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract);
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
                // The page count is rounded up: 1001 rows give 5 full pages plus 1, so 6. Zero
                // rows give 0 pages and the loop is skipped.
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
                // This flushes the rows added since the last threshold flush.
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in counting, reading or saving stops the run; only the message is
                // logged and false is returned.
                Log.Error("填充合同数据出错："+ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 构造全文索引
        /// </summary>
        public static String FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The shared buffer is cleared first. The result is Subject, a U+0001 separator, then
            // ContractItem passed through ClearHtml.
            buffer.Clear();
            string title = row.ReadString("Subject");
            string content = row.ReadString("ContractItem");
            
            buffer.Append(title);
            buffer.Append('\u0001');
            buffer.Append(content.ClearHtml());

            return buffer.ToString();
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetFullSearchSql()
        {
            // This uses the same columns as GetList, without paging and without the SignStatus
            // condition, and takes @TypeID from the caller.
            return @"select 
	                TypeID,Subject,CreateDate,ModifyDate,ContractItem,CreatorTypeId
                from 
	                CRM_ContractManage
                    where TypeID=@TypeID
                ";
        }
    }
}
