/*
 * Adds task records from CRM_MyTask to the shared full-text table as MyTask entries, leaving out
 * rows whose CheckStatus is 'Veto History'. Each task is left-joined to its summary, so the
 * summary text is indexed with the task. DataHandle counts, pages, batches through dataTemp and
 * finally calls Save2DB. Larger page and batch sizes are set in the constructor.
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
    public class MyTaskDAL : DALBase
    {

        public MyTaskDAL(string con)
            : base(con)
        {
            //数据量大时，增大每页读取条数与批量保存行数
            base.PageSize = 200;
            base.maxBatchRow = 5000;
        }


        private int TotalCount()
        {
            // The count applies the same CheckStatus filter as both parts of GetList. Otherwise
            // the page count would not match the rows the pages return.
            using (DbCommand dbCmd = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_MyTask WHERE CheckStatus<>'Veto History'"))
            {

                return Convert.ToInt32(db.ExecuteScalar(dbCmd));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {

            // The skip subquery filters 'Veto History' just as the outer query does. For example,
            // page 3 with size 200 skips the first 400 eligible IDs. The left join keeps tasks
            // that have no summary row; their summarycontent is null.
            using (DbCommand dbCmd = db.GetSqlStringCommand(@"
                select 
	                top " + pageSize + @"
	                a.TypeID,a.Subject,a.CreateDate,a.ModifyDate,a.Content,b.content as summarycontent,a.Flag,a.CreatorTypeId
                from 
	                CRM_MyTask a left join CRM_MyTaskSummary b on a.typeid=b.taskTypeID
                where
	                a.ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_MyTask WHERE CheckStatus<>'Veto History' order by id asc
	                ) and a.CheckStatus<>'Veto History'  order by a.id asc
            "))
            {

                return db.ExecuteDataSet(dbCmd).Tables[0];
            }
        }

        private void ProcessData(DataRow row)
        {
            DataRow newRow = dataTemp.NewRow();
            newRow["Title"] = row["Subject"];
            newRow["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.MyTask);
            // The task is indexed by TypeID, the same column GetFullSearchSql filters on.
            newRow["CobjectId"] = row["TypeID"];
            newRow["CobjectCreateTime"] = row["CreateDate"];
            newRow["WriteTime"] = DateTime.Now;
            newRow["LastUpdateTime"] = row["ModifyDate"];
            newRow["IndexContent"] = FillFullSearchContent(buffer, row);
            newRow["CreatorTypeId"] = row["creatortypeid"];
            dataTemp.Rows.Add(newRow);
            // When 5000 rows have built up, they are accepted and written before the next row is
            // added.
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
                // Any rows left below the 5000 threshold are accepted and saved here.
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception e)
            {
                // The error is logged and false is returned, so the parent fill task still
                // completes.
                Log.Error("填充目标数据出错：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据数据行返回索引内容
        /// </summary>
        /// <returns></returns>
        public static string FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            buffer.Clear();
            //标题
            string title = row.ReadString("Subject");

            string content = row.ReadString("Content");

            // The flag is read as a nullable int. A null flag and a flag of 5 both skip the task
            // content below.
            int? flag = row.ReadInt("flag");

            string summarycontent = row.ReadString("summarycontent");


            //概要
            buffer.Append(title);

           //3w需求，最终标记的目标，如果工作总结中没有内容，就不参于检索。 
            if (flag.HasValue && flag.Value != 5)
            {
                // The content is appended only for a non-null flag other than 5. For example, flag
                // 3 gives title, char 1, content, char 1, summary, while flag 5 gives title, char
                // 1, summary.
                buffer.Append((char)1);
                buffer.Append(StringExt.ClearHtml(content));
            }
            
            // The summary part is appended for every flag value, after HTML is removed.
            buffer.Append((char)1);
            buffer.Append(StringExt.ClearHtml(summarycontent));

            return buffer.ToString();
        }

        public static string GetFullSearchSql()
        {
            // Uses the same join and columns as GetList but omits the CheckStatus filter, so it
            // returns the task for the given TypeID whatever its status.
            return @"                  
                select 
	                a.TypeID,a.Subject,a.CreateDate,a.ModifyDate,a.Content,b.content as summarycontent,a.Flag,a.CreatorTypeId
                from 
	                CRM_MyTask a left join CRM_MyTaskSummary b on a.typeid=b.taskTypeID
                    where a.TypeID=@TypeID
                ";
        }


    }
}
