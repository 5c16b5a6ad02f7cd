/*
 * Loads every row of CRM_Meet into the shared full-text table as Meet entries. The paging, the
 * batching through dataTemp and maxBatchRow, and the final Save2DB follow the same sequence as the
 * other DALs. The indexed text is the subject plus the remark with HTML stripped.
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
    public class MeetDAL : DALBase
    {

        public MeetDAL(string con)
            : base(con)
        {

        }

        private int TotalCount()
        {
            // The unfiltered count matches GetList, which also reads every row, so the rounded-up
            // page count reaches the last row.
            using (DbCommand dbCmd = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_Meet"))
            {

                return Convert.ToInt32(db.ExecuteScalar(dbCmd));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {

            // Each page excludes the first (pageIndex - 1) * pageSize IDs in ascending order. For
            // example, page 2 with size 20 skips 20 IDs and returns the next 20 rows.
            using (DbCommand dbCmd = db.GetSqlStringCommand(@"
                select 
	                top " + pageSize + @"
	                ID,Subject,CreateDate,ModifyDate,Remark,createtypeid
                from 
	                CRM_Meet
                where
	                ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_Meet order by id asc
	                ) order by id asc
            "))
            {

                return db.ExecuteDataSet(dbCmd).Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            DataRow newRow = dataTemp.NewRow();
            // Subject becomes the title, and the record's ID becomes CobjectId, the same key
            // GetFullSearchSql filters by.
            newRow["Title"] = row["Subject"];
            newRow["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Meet);
            newRow["CobjectId"] = row["ID"];
            newRow["CobjectCreateTime"] = row["CreateDate"];
            newRow["WriteTime"] = DateTime.Now;
            newRow["LastUpdateTime"] = row["ModifyDate"];
            newRow["IndexContent"] = FillFullSearchContent(buffer, row);
            // The source column here is createtypeid, while the target is CreatorTypeId.
            newRow["CreatorTypeId"] = row["createtypeid"];
            dataTemp.Rows.Add(newRow);
            // A full batch is accepted and written before more rows are added, so dataTemp stays
            // near maxBatchRow rows.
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
                // The final partial batch is accepted and saved once paging ends, including when
                // the table is empty.
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception e)
            {
                // The error is logged and false is returned, which keeps the parent fill task from
                // faulting.
                Log.Error("填充会议数据出错：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据数据行返回索引内容
        /// </summary>
        /// <returns></returns>
        public static string FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The text is the subject, char 1, then the remark with HTML removed by
            // StringExt.ClearHtml.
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
            // Same columns as GetList, limited to one record. The parameter is named @TypeID but
            // is matched against ID.
            return @"                  
                    select 
	                ID,Subject,CreateDate,ModifyDate,Remark,createtypeid
                from 
	                CRM_Meet

                    where ID=@TypeID
                ";
        }


    }
}
