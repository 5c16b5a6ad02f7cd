/*
 * Indexes office-supply storage-out bills from CRM_OfficeProductStorageOutBill in the shared
 * full-text table as OfficeStorageOut entries. Rows are counted, read page by page in ascending ID
 * order, and mapped into dataTemp by ProcessData. They are written through Save2DB whenever
 * maxBatchRow is reached and once more at the end. The searchable text joins the subject and the
 * remark with HTML removed.
 */
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Service.Logging;
using ZalvoLio.Model;
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace ZalvoLio.FullIndex
{
    public class OfficeOutDAl : DALBase
    {

        public OfficeOutDAl(string con)
            : base(con)
        {

        }

        private int TotalCount()
        {
            // The count reads the same unfiltered table as GetList, so the rounded-up page count
            // matches the rows fetched.
            using (DbCommand dbCmd = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_OfficeProductStorageOutBill"))
            {

                return Convert.ToInt32(db.ExecuteScalar(dbCmd));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {

            // TOP with NOT IN stands in for an offset. For example, page 2 with size 20 drops the
            // 20 lowest IDs and returns the next 20.
            using (DbCommand dbCmd = db.GetSqlStringCommand(@"
                select 
	                top " + pageSize + @"
	                ID,Subject,CreateTime,LastModifyTime,Remark,CreatorTypeId
                from 
	                CRM_OfficeProductStorageOutBill
                where
	                ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_OfficeProductStorageOutBill order by id asc
	                ) order by id asc
            "))
            {

                return db.ExecuteDataSet(dbCmd).Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            DataRow newRow = dataTemp.NewRow();
            newRow["Title"] = row["Subject"];
            // The type key is OfficeStorageOut, while the row layout is the same as the storage-in
            // bills. The time columns come from CreateTime and LastModifyTime.
            newRow["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.OfficeStorageOut);
            newRow["CobjectId"] = row["ID"];
            newRow["CobjectCreateTime"] = row["CreateTime"];
            newRow["WriteTime"] = DateTime.Now;
            newRow["LastUpdateTime"] = row["LastModifyTime"];
            newRow["IndexContent"] = FillFullSearchContent(buffer, row);
            newRow["CreatorTypeId"] = row["creatortypeid"];
            dataTemp.Rows.Add(newRow);
            // A full batch is accepted and saved before the next row, which bounds how many rows
            // dataTemp holds.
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
                // The count is rounded up. For example, 60 rows with PageSize 20 gives exactly 3
                // pages, with no extra page for a zero remainder.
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
                // The final partial batch is accepted and saved after paging ends.
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception e)
            {
                // The exception is logged and false is returned, so the attached task itself does
                // not fault.
                Log.Error("填充办公用品领用数据出错：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据数据行返回索引内容
        /// </summary>
        /// <returns></returns>
        public static string FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The buffer is cleared so earlier rows leave nothing behind. The output is the
            // subject, char 1, then ClearHtml applied to the remark.
            buffer.Clear();
            //标题
            string title = row.ReadString("Subject");

            string overview = row.ReadString("Remark");

            //概要
            buffer.Append(title);
            buffer.Append((char)1);
            buffer.Append(StringExt.ClearHtml(overview));

            return buffer.ToString();
        }

        public static string GetFullSearchSql()
        {
            // Returns the GetList columns for one bill, matching ID against the @TypeID parameter.
            return @"                  
                select 
	                ID,Subject,CreateTime,LastModifyTime,Remark,CreatorTypeId
                from 
	                CRM_OfficeProductStorageOutBill
                    where ID=@TypeID
                ";
        }


    }
}
