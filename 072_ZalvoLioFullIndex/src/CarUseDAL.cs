/*
 * Builds full-text index rows for car-use applications from CRM_CarUse. DataHandle counts every
 * row, with no status filter, and reads pages in ascending ID order. ProcessData maps each row
 * into DALBase's dataTemp, with FillFullSearchContent supplying the subject and remark text.
 * Save2DB runs whenever maxBatchRow rows are buffered and once more at the end.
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
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.FullIndex
{
    public class CarUseDAL : DALBase
    {
        /// <summary>
        /// PageSize and maxBatchRow are not overridden, so this class uses the DALBase defaults of
        /// 1000 rows per page and 10000 rows per flush.
        /// </summary>
        public CarUseDAL(string con)
            : base (con)
        {
        }

        private int TotalCount()
        {
            using (DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_CarUse"))
            {
                return Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // ID serves both as the paging key and as the indexed object's id (CobjectId below).
            // Example: page 2 with size 1000 skips the first 1000 IDs.
            using (DbCommand dbCommand = db.GetSqlStringCommand(@"
                select 
	                top " + pageSize + @"
	                ID,Subject,CreateTime,LastModifyTime,Remark,CreatorTypeId
                from 
	                CRM_CarUse
                where
	                ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_CarUse order by id asc
	                ) order by id asc
            "))
            {
                return db.ExecuteDataSet(dbCommand).Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            DataRow dr = dataTemp.NewRow();

            dr["Title"] = row["Subject"];
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.UsingCarApplication);
            // Unlike the TypeID-keyed tables, the numeric ID is stored in the 30-character string
            // column.
            dr["CobjectId"] = row["ID"];
            dr["CobjectCreateTime"] = row["CreateTime"];
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["LastModifyTime"];
            dr["IndexContent"] = FillFullSearchContent(buffer, row);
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

                // Example: 2500 rows / 1000 = 2 with remainder 500, giving 3 pages. With 10000
                // rows per flush, these pages usually reach Save2DB only through the final call.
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
                Log.Error("填充用车申请数据出错：" + e.Message);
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
            string Remark = row.ReadString("Remark");

            buffer.Append(Subject);
            buffer.Append('\x0001');
            // Remark passes through ClearHtml, while Subject is stored as read.
            buffer.Append(Remark.ClearHtml());
            return buffer.ToString();
        }

        /// <summary>
        /// 返回获取全文检索数据所用的查询语句
        /// </summary>
        public static string GetFullSearchSql()
        {
            // Fetches one application whose id equals @TypeID, with the same columns as the paged
            // query.
            string sql = @"select 
	                ID,Subject,CreateTime,LastModifyTime,Remark,CreatorTypeId
                from 
	                CRM_CarUse
                    where id=@TypeID
                ";

            return sql;
        }
    }
}
