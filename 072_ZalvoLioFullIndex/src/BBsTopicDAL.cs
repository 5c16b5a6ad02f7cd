/*
 * Builds full-text index rows for forum topics, folding each topic's replies into its searchable
 * text. DataHandle counts topics (DataType 1 or 10) and pages through them in ascending ID order.
 * Each call to GetList returns two result sets: the page of topics joined to the creator's
 * employee name, and the replies (DataType 2 or 20) whose ParentTypeID matches a TypeID on that
 * same page. For each topic, DataHandle selects its replies from the second set, and ProcessData
 * builds one dataTemp row with FillFullSearchContent. Batching and flushing go through DALBase's
 * Save2DB, as in the other DAL classes.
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
    public class BBsTopicDAL:DALBase
    {
        public BBsTopicDAL(string con)
            :base(con)
        {
            // Set after the base constructor has run: 200 topics per page, and a flush every 5000
            // buffered rows.
            this.PageSize = 200;
            this.maxBatchRow = 5000;
        }

        private int TotalCount()
        {
            // Counts only topics, so pageCount matches the DataType IN(1,10) filter used by both
            // paging queries in GetList.
            using (DbCommand dbCommand = db.GetSqlStringCommand("select count(0) from CRM_BBS where DataType in(1,10)"))
            {
                return Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataSet GetList(int pageIndex, int pageSize)
        {
            // The second query repeats the topic paging in a subquery to get this page's TypeIDs,
            // then fetches every reply pointing at them. This way one round trip returns the
            // replies for the whole page. The LEFT JOIN keeps topics whose creator has no
            // CRM_Employee row, with CreatorName as NULL.
            using (DbCommand dbCommand = db.GetSqlStringCommand(@"
                select top " + pageSize + @" A.TypeID,A.[description],A.Subject,B.Name AS CreatorName,a.CreateDate,a.ParentTypeID,a.ModifyDate,a.CreatorTypeID,a.style from 
                    CRM_BBS AS A
                    Left Join CRM_Employee AS B ON(A.CreatorTypeID=B.TypeID)
                    where A.ID not in(
	                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_BBS AS suba where DataType IN(1,10) order by suba.id asc
	            ) and A.DataType IN(1,10) order by a.id asc;

                select A.ParentTypeID,A.[description] from 
                    CRM_BBS AS A
                    inner join 
                    (
                        select top " + pageSize + @" TypeID from 
                                        CRM_BBS
                                        where ID not in(
	                                    select top " + (pageIndex - 1) * pageSize + @" ID from CRM_BBS where DataType IN(1,10) order by id asc
	                                ) and DataType IN(1,10)  order by id asc

                    )
                    C on a.ParentTypeID=c.TypeID where a.DataType  in(2,20)
            "))
            {
                return db.ExecuteDataSet(dbCommand);
            }
        }

        /// <summary>
        /// Queries the replies of a single parent. It has no DataType filter, so any row with that
        /// ParentTypeID is returned. DataHandle instead takes replies from GetList's second result
        /// set.
        /// </summary>
        private DataTable GetReplayList(string parentID)
        {
            using (DbCommand dbCommand = db.GetSqlStringCommand("select [description] from CRM_BBS where ParentTypeID=@ParentTypeID"))
            {
                db.AddInParameter(dbCommand,  "ParentTypeID",DbType.String,parentID);

                return db.ExecuteDataSet(dbCommand).Tables[0];
            }
        }

        private void ProcessData(DataRow row,DataRow[] replaydt)
        {
            DataRow dr = dataTemp.NewRow();

            dr["Title"] = row["Subject"];
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.BBSTopic);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            // Topics normally have a ParentTypeID too; it is read as a string for the 30-character
            // ParentId column.
            dr["ParentId"] = row.ReadString("ParentTypeID");
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(buffer,row, replaydt);
            // BBS rows are the only ones in these classes that fill StyleTypeID.
            dr["StyleTypeID"] = row["style"];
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

                int pageCount = totalCount / PageSize;

                if (totalCount % PageSize != 0)
                {
                    pageCount++;
                }

                for (int i = 1; i <= pageCount; i++)
                {
                    DataSet dataset = GetList(i, PageSize);

                    // The topics of this page.
                    DataTable tpc = dataset.Tables[0];

                    // The replies of this page's topics, all in one table, split per topic below.
                    DataTable rpc = dataset.Tables[1];

                    foreach (DataRow item in tpc.Rows)
                    {
                        // Single quotes in the TypeID are doubled so the DataTable.Select filter
                        // stays a valid literal. Example: TypeID O'x gives the filter
                        // ParentTypeID='O''x'. A topic without replies gets an empty array.
                        ProcessData(item, rpc.Select(string.Format("ParentTypeID='{0}'", item["TypeID"].ToString().Replace("'", "''"))));
                    }
                }

                //最后一次提交
                dataTemp.AcceptChanges();
                Save2DB();

                return true;
            }
            catch (Exception e)
            {
                Log.Error("填充BBS数据出错：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 填充全文索引列
        /// </summary>
        public static string FillFullSearchContent(StringBuilder buffer, DataRow row,DataRow[] replaydt)
        {
            buffer.Clear();

            string topicSubject = row.ReadString("Subject");
            // Stays empty or null when the LEFT JOIN found no employee, and is still followed by
            // the separator.
            string topicCreatorName = row.ReadString("CreatorName");
            string topicContent = row.ReadString("description");

            buffer.Append(topicSubject);
            buffer.Append('\x0001');
            buffer.Append(topicCreatorName);
            buffer.Append('\x0001');
            buffer.Append(topicContent.ClearHtml());

            // Reply texts follow the topic content and each other directly, with no separator
            // between them. With an empty array only the three topic fields remain.
            foreach (DataRow item in replaydt)
            {
                buffer.Append(item.ReadString("description").ClearHtml());
            }

            return buffer.ToString();
        }

        /// <summary>
        /// 返回获取全文检索数据所用的查询语句
        /// </summary>
        public static string GetFullSearchSql()
        {
            // Same columns and join as the paged topic query, but for one topic chosen by @TypeID
            // and with no DataType filter.
            string sql = @"select A.TypeID,A.[description],A.Subject,B.Name AS CreatorName,a.CreateDate,a.ParentTypeID,a.ModifyDate,a.CreatorTypeID,a.style from 
                    CRM_BBS AS A
                    Left Join CRM_Employee AS B ON(A.CreatorTypeID=B.TypeID)
                    where  a.TypeID=@TypeID
                ";

            return sql;
        }

        /// <summary>
        /// 返回获取全文检索数据回复所用的查询语句
        /// </summary>
        public static string GetReplyFullSearchSql()
        {
            // Binds @TypeID to ParentTypeID, so the caller passes the topic's TypeID to get its
            // reply descriptions.
            string sql = @"select [description] from CRM_BBS where ParentTypeID=@TypeID
                ";

            return sql;
        }
    }
}
