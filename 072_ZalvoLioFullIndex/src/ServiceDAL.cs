/*
 * Turns every CRM_ServiceManage record, together with its CRM_ServiceProcess rows, into a
 * full-text index row. GetList sends one batch with two queries for the same page of service IDs:
 * Tables[0] holds the services and Tables[1] their process rows. DataHandle picks each service's
 * process rows out of Tables[1] by ServiceTypeID and passes both to ProcessData. ProcessData fills
 * the inherited dataTemp and calls Save2DB at maxBatchRow rows and after the last page.
 * GetFullSearchSql and GetProcessFullSearchSql give the two queries for a single TypeID.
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
    public class ServiceDAL : DALBase
    {
        public ServiceDAL(string con)
            : base(con)
        {

        }
        private int TotalCount()
        {
            using (System.Data.Common.DbCommand dbCommand = db.GetSqlStringCommand("SELECT count(0) FROM dbo.CRM_ServiceManage"))
            {
                return System.Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        /// <summary>
        /// This returns the whole DataSet because the caller needs both result tables.
        /// </summary>
        private DataSet GetList(int pageIndex, int pageSize)
        {
            // Both queries use the same TOP and skip values, so the join in the second limits
            // process rows to services on this page. Page 2 at size 200 reads the services ranked
            // 201 to 400 and only their process rows.
            string sql = string.Format(@"
                select 
	                top {0}
	                TypeID,Subject,CreateDate,ModifyDate,Description,note,Advise,ServiceResult,creatortypeid
                from 
	                CRM_ServiceManage
                where
	                ID not in(
		                select top {1} ID from CRM_ServiceManage order by id asc
	                ) order by id asc


                select a.ServiceTypeID,a.ServiceResult,a.Description from dbo.CRM_ServiceProcess a inner join
                (
                select 
	                top {0}
	                TypeID
                from 
	                CRM_ServiceManage
                where
	                ID not in(
		                select top {1} ID from CRM_ServiceManage order by id asc
	                ) order by id asc
               ) b on a.ServiceTypeID=b.TypeID


            ", pageSize, (pageIndex - 1) * pageSize);

            using (System.Data.Common.DbCommand dbCmd = db.GetSqlStringCommand(sql))
            {
                return db.ExecuteDataSet(dbCmd);              
            }
        }

        /// <summary>
        /// process holds the matching process rows, possibly none, and is passed straight into the
        /// content builder.
        /// </summary>
        private void ProcessData(DataRow row,DataRow[] process)
        {
            DataRow dr = dataTemp.NewRow();
            dr["Title"] = row["Subject"];
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.ServiceManage);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(buffer, row,process);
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
                int pageCount = count / PageSize;

                if (count % PageSize != 0)
                    pageCount += 1;

                for (int i = 1; i <= pageCount; i++)
                {
                    DataSet result = GetList(i, PageSize);
                    DataTable table = result.Tables[0];
                    DataTable processTable=result.Tables[1];

                    foreach (DataRow dr in table.Rows)
                    {
                        // DataTable.Select filters this page's process rows by comparing
                        // ServiceTypeID with the service's TypeID as a quoted string. A service
                        // with no process rows gets an empty array.
                        ProcessData(dr, processTable.Select(string.Format("ServiceTypeID='{0}'", dr["typeid"])));
                    }
                }
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and false reports that the run did not complete.
                Log.Error("填充服务数据出错："+ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 构造全文索引
        /// </summary>
        public static String FillFullSearchContent(StringBuilder buffer, DataRow row, DataRow[] proceess)
        {
            // Five service fields are joined by U+0001 in a fixed order: subject, description,
            // note, advice, result. Note is appended as read, while the others pass through
            // ClearHtml.
            buffer.Clear();
            string serviceTopic = row.ReadString("Subject");
            string content = row.ReadString("Description");
            string customerSuggest = row.ReadString("Note");
            string advice = row.ReadString("Advise");
            string serviceResult = row.ReadString("ServiceResult");

            buffer.Append(serviceTopic.ClearHtml());
            buffer.Append('\u0001');
            buffer.Append(content.ClearHtml());
            buffer.Append('\u0001');
            buffer.Append(customerSuggest);
            buffer.Append('\u0001');
            buffer.Append(advice.ClearHtml());
            buffer.Append('\u0001');
            buffer.Append(serviceResult.ClearHtml());
            // process may be null, which gives just the five service fields.
            if (proceess != null)
            {
                foreach (DataRow dr in proceess)
                {
                    // Rows without a ServiceResult column contribute only their Description. With
                    // it, each process row adds two fields: result R and description D append
                    // U+0001 R U+0001 D.
                    if (dr.Table.Columns.Contains("ServiceResult"))
                    {
                        buffer.Append('\u0001');
                        buffer.Append(dr.ReadString("ServiceResult"));
                    }                    
                    buffer.Append('\u0001');
                    buffer.Append(dr.ReadString("Description"));
                }
            }

            return buffer.ToString();
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetFullSearchSql()
        {
            return @"                  
                select 
	                TypeID,Subject,CreateDate,ModifyDate,Description,note,Advise,ServiceResult,creatortypeid
                from 
	                CRM_ServiceManage
                    where TypeID=@TypeID
                ";
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetProcessFullSearchSql()
        {
            // This returns the process rows for one service, keyed by the same @TypeID parameter
            // name as GetFullSearchSql.
            return @"                  
                 select ServiceTypeID,ServiceResult,Description from dbo.CRM_ServiceProcess
                    where ServiceTypeID=@TypeID
                ";
        }
    }
}
