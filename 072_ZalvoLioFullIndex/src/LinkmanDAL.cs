/*
 * Turns every CRM_LinkMan row into a full-text index row. DataHandle counts the table and walks it
 * in ascending ID pages through GetList. ProcessData adds one row per contact to the inherited
 * dataTemp and calls Save2DB each time the table reaches maxBatchRow rows; DataHandle calls it
 * again after the last page. FillFullSearchContent packs the name, the description and the
 * non-blank contact fields into one string. GetFullSearchSql selects the same columns for a single
 * TypeID, so that string can be rebuilt for one contact.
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
    public class LinkmanDAL : DALBase
    {
        /// <summary>
        /// PageSize and maxBatchRow are not set here, so the values inherited from DALBase drive
        /// paging and flushing.
        /// </summary>
        public LinkmanDAL(string con)
            : base(con)
        {

        }
        private int TotalCount()
        {
            // The count has no filter, matching GetList, which pages through the whole table.
            using (System.Data.Common.DbCommand dbCommand = db.GetSqlStringCommand("select count(0) from CRM_LinkMan"))
            {
                return System.Convert.ToInt32(db.ExecuteScalar(dbCommand));
            }
        }

        private DataTable GetList(int pageIndex, int pageSize)
        {
            // Page n skips the first (n - 1) * pageSize IDs in ascending order and takes the next
            // pageSize. Page 1 formats TOP 0 and skips nothing.
            string sql = string.Format(@"
               select 
	                top {0}
                    TypeID,
                    Name,
                    OfficePhone,
                    HomePhone,
                    PersonEMail,
                    MobilePhone,
                    Fax,
                    OfficeEMail,
                    MailAddress,
                    [Address],
                    [PostalCode],
                    [Description],
                    CreateDate,
                    ModifyDate,
                    CreatorTypeId
                from 
	                CRM_LinkMan
                where
	                ID not in(
		                select top {1} ID from CRM_LinkMan order by id asc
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
            // Column names resolve case-insensitively, so "name" and "creatortypeid" match the
            // selected Name and CreatorTypeId.
            dr["Title"] = row["name"];
            dr["CobjectType"] = CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Linkman);
            dr["CobjectId"] = row["TypeID"];
            dr["CobjectCreateTime"] = row["CreateDate"];
            dr["WriteTime"] = DateTime.Now;
            dr["LastUpdateTime"] = row["ModifyDate"];
            dr["IndexContent"] = FillFullSearchContent(buffer, row);
            dr["CreatorTypeId"] = row["creatortypeid"];
            dataTemp.Rows.Add(dr);

            // The count is checked after every add, so the flush happens as soon as it first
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
                // The page count is rounded up: with a page size of 200, 450 rows give 2 full
                // pages plus 1 for the remaining 50.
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
                // Any failure stops the run. Only the exception message is logged, and false tells
                // the caller the fill did not finish.
                Log.Error("填充联系人数据出错："+ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 构造全文索引
        /// </summary>
        public static String FillFullSearchContent(StringBuilder buffer, DataRow row)
        {
            // The buffer is shared across rows, so it is cleared before this row's content is
            // built.
            buffer.Clear();
            String linkName = row.ReadString("Name");
            String address = row.ReadString("Address");
            String PostalCode = row.ReadString("PostalCode");
            String officePhone = row.ReadString("OfficePhone");
            String homePhone = row.ReadString("HomePhone");
            String PersonEMail = row.ReadString("PersonEMail");
            String mobilePhone = row.ReadString("MobilePhone");
            String OfficeEMail = row.ReadString("OfficeEMail");
            String MailAddress = row.ReadString("MailAddress");
            String Fax = row.ReadString("Fax");

            buffer.Append(linkName);
            // Two separators in a row leave an empty field between the name and the Description.
            buffer.Append('\u0001');
            buffer.Append('\u0001');
            buffer.Append(row.ReadString("Description"));

            // Each optional field is appended only when it has non-whitespace text, prefixed by a
            // comma, in this fixed order. A contact with name N, description D, address A and
            // mobile M gives "N", two U+0001 characters, then "D,A,M".
            if (!String.IsNullOrWhiteSpace(address))
            {
                buffer.Append(",");
                buffer.Append(address);
            }
            if (!String.IsNullOrWhiteSpace(PostalCode))
            {
                buffer.Append(",");
                buffer.Append(PostalCode);
            }
            if (!String.IsNullOrWhiteSpace(officePhone))
            {
                buffer.Append(",");
                buffer.Append(officePhone);
            }
            if (!String.IsNullOrWhiteSpace(homePhone))
            {
                buffer.Append(",");
                buffer.Append(homePhone);
            }
            if (!String.IsNullOrWhiteSpace(PersonEMail))
            {
                buffer.Append(",");
                buffer.Append(PersonEMail);
            }
            if (!String.IsNullOrWhiteSpace(mobilePhone))
            {
                buffer.Append(",");
                buffer.Append(mobilePhone);
            }
            // Here Fax comes before the e-mail and mail address fields, which differs from the
            // SELECT list; only this append order shapes the content.
            if (!String.IsNullOrWhiteSpace(Fax))
            {
                buffer.Append(",");
                buffer.Append(Fax);
            }
            if (!String.IsNullOrWhiteSpace(OfficeEMail))
            {
                buffer.Append(",");
                buffer.Append(OfficeEMail);
            }
            if (!String.IsNullOrWhiteSpace(MailAddress))
            {
                buffer.Append(",");
                buffer.Append(MailAddress);
            }

            return buffer.ToString();
        }

        /// <summary>
        /// 获取全文检索Sql
        /// </summary>
        public static String GetFullSearchSql()
        {
            // This uses the same column list as GetList, filtered by the @TypeID parameter instead
            // of paged, so FillFullSearchContent can read its rows.
            return @"  select 
                    TypeID,
                    Name,
                    OfficePhone,
                    HomePhone,
                    PersonEMail,
                    MobilePhone,
                    Fax,
                    OfficeEMail,
                    MailAddress,
                    [Address],
                    [PostalCode],
                    [Description],
                    CreateDate,
                    ModifyDate,
                    CreatorTypeId
                from 
	                CRM_LinkMan

                    where TypeID=@TypeID
                ";
        }
    }
}
