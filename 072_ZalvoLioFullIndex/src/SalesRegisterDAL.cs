/*
 * Turns every CRM_SalesRegister row into a full-text index row. DataHandle counts the table,
 * fetches it in ascending ID pages through GetList and passes each row to ProcessData. ProcessData
 * fills the inherited dataTemp and calls Save2DB whenever maxBatchRow rows have built up. A last
 * Save2DB after the final page writes the rest, and GetFullSearchSql returns the same columns for
 * one TypeID.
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

namespace ZalvoLio.FullIndex
{
    public class SalesRegisterDAL : DALBase
    {
        /// <summary>
        /// PageSize and maxBatchRow keep their DALBase values.
        /// </summary>
        public SalesRegisterDAL(string con)
            : base(con)
        {

        }
        private int TotalCount()
        {
            using (System.Data.Common.DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_SalesRegister"))
            {
                return System.Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // Page 2 with a page size of 200 excludes the 200 lowest IDs and returns the next 200
            // in ID order.
            string sql = string.Format(@"
                select 
	                top {0}
	                TypeID,Subject,CreateDate,ModifyDate,Description,creatortypeid
                from 
	                CRM_SalesRegister
                where
	                ID not in(
		                select top {1} ID from CRM_SalesRegister order by id asc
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
            // Rows are tagged with the SalesRegister object type, and CobjectId carries the
            // record's TypeID, not its ID.
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.SalesRegister);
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
                // Pages are rounded up: 400 rows at 200 per page divide evenly into 2 pages, while
                // 401 rows need 3.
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
                // This writes what remains after the last threshold flush, and it runs even when
                // no rows were read.
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and failure is reported with false instead of
                // rethrowing.
                Log.Error("填充交易记录数据出错："+ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 构造全文索引
        /// </summary>
        public static String FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The content is Subject, a U+0001 separator, then Description as read, with no
            // ClearHtml step here.
            buffer.Clear();
            String Subject = row.ReadString("Subject");

            buffer.Append(Subject);
            buffer.Append('\u0001');
            buffer.Append(row.ReadString("Description"));
            return buffer.ToString();
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetFullSearchSql()
        {
            // This selects by @TypeID with the GetList columns, so FillFullSearchContent works on
            // the result.
            return @"                  
                select 
	                TypeID,Subject,CreateDate,ModifyDate,Description,creatortypeid
                from 
	                CRM_SalesRegister
                    where TypeID=@TypeID
                ";
        }
    }
}
