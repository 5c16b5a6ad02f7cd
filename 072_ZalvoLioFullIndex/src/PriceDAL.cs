/*
 * Builds full-text index rows for price records stored in CRM_ProvidePrice, skipping rows whose
 * SignStatus is 'Veto History'. DataHandle counts the matching rows, reads them page by page
 * through GetList, and passes each row to ProcessData. ProcessData maps the row into the inherited
 * dataTemp table and hands it to Save2DB whenever it reaches maxBatchRow rows. Any rows left over
 * are written once after the loop.
 */
using System;
using System.Linq;
using System.Text;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Frame.Service.Logging;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;

namespace ZalvoLio.FullIndex
{
    public class PriceDAL : DALBase
    {
        public PriceDAL(string con)
            : base(con)
        {
            // Records are read 200 per page and written in batches of 5000 rows.
            this.PageSize = 200;
            this.maxBatchRow = 5000;

        }

        //获取记录
        private int TotalCount()
        {
            string strSql = "SELECT count(0) FROM dbo.CRM_ProvidePrice WHERE SignStatus<>'Veto History'";
            using (DbCommand dbCommand = db.GetSqlStringCommand(strSql))
            {
                return Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // Pages by skipping the first (pageIndex-1)*pageSize IDs in id order, so page 3 with
            // size 200 skips 400 IDs and returns the next 200. Both queries use the same filter,
            // so the pages line up with TotalCount.
            string strSql = @"
                select 
	                top " + pageSize + @"
	                TypeID,Subject,CreateDate,ModifyDate,description,createemployeetypeid
                from 
	                CRM_ProvidePrice
                where
	                ID not in(
		                select top " + (pageIndex - 1) * pageSize + @" ID from CRM_ProvidePrice WHERE SignStatus<>'Veto History' order by id asc
	                ) and SignStatus<>'Veto History' order by id asc
            ";
            using (DbCommand dbCommand = db.GetSqlStringCommand(strSql))
            {
                return db.ExecuteDataSet(dbCommand).Tables[0];
            }
        }


        //处理一行数据
        private void ProcessData(DataRow row)
        {
            DataRow dr = dataTemp.NewRow();
            dr["Title"] = row["Subject"];
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Cquote);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(this.buffer,row);
            dr["CreatorTypeId"] = row["createemployeetypeid"];
            dataTemp.Rows.Add(dr);
                      
            //需要分批写入数据库
            if (dataTemp.Rows.Count >= this.maxBatchRow)
            {
                dataTemp.AcceptChanges();
                Save2DB();
            }
        }

        public override bool DataHandle()
        {
            try
            {
                //获取记录总数以便分批处理
                int count = this.TotalCount();
                // Rounds up, so 401 rows give 2 pages plus 1, which is 3. With 0 rows the loop
                // does not run.
                int page = count / PageSize;
                if (count % PageSize != 0) page++;
                for (int i = 1; i <= page; i++)
                {
                    DataTable dt = this.GetList(i, PageSize);
                    foreach (DataRow dr in dt.Rows)
                    {
                        ProcessData(dr);
                    }
                }
                // Writes the last batch, which holds fewer than maxBatchRow rows. This still runs
                // when no rows were read.
                dataTemp.AcceptChanges();
                Save2DB();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure ends the run and returns false.
                Log.Error("填充报价数据出错：" + ex.Message);
                return false;
            }
        }

        public static string FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The shared buffer is cleared on each call, so no text from the previous row is
            // carried over.
            buffer.Clear();
            string subject = row.ReadString("Subject");
            string description = row.ReadString("description");
            
            buffer.Append(subject);
            // Character 1 separates the subject from the description with HTML removed.
            buffer.Append((char)1);
            buffer.Append(description.ClearHtml());
            return buffer.ToString();
        }

        //每次只重建某一条记录的索引,此处是该记录所需的表数据
        public static string GetFullSearchSql()
        {
            // Selects the same columns as GetList, so its rows can be passed to
            // FillFullSearchContent.
            return @"                  
                select 
	                TypeID,Subject,CreateDate,ModifyDate,description,createemployeetypeid
                from 
	                CRM_ProvidePrice
                    where TypeID=@TypeID
                ";
        }
    }
}
