/*
 * Base for the per-entity index loaders. It owns the SqlDatabase connection, the dataTemp staging
 * table whose columns mirror dbo.CRM_FullIndexTables, and a reusable StringBuilder. Subclasses
 * implement DataHandle: they read their source in PageSize pages, add rows to dataTemp, and call
 * Save2DB when maxBatchRow rows are buffered and once at the end. Save2DB bulk-copies dataTemp to
 * the server and clears it, so every flush starts from an empty table.
 */
using System;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.SqlClient;

namespace ZalvoLio.FullIndex
{
    public abstract class DALBase
    {
        protected SqlDatabase db;
        protected DataTable dataTemp;
        private string m_con;
        /// <summary>
        /// Used both as the in-memory flush threshold in the subclasses and as
        /// SqlBulkCopy.BatchSize in Save2DB.
        /// </summary>
        protected int maxBatchRow = 10000;  //最大一次性保存的行数
        protected int PageSize = 1000;  //填充数据时分批读取的批量
        /// <summary>
        /// Shared by the FillFullSearchContent calls of one instance, each of which clears it
        /// before use.
        /// </summary>
        protected StringBuilder buffer;

        public DALBase(string con)
        {
            m_con = con;
            db = new SqlDatabase(m_con);
            // iniTable is virtual and runs inside this constructor. It therefore runs before any
            // derived constructor body, such as the ones that change PageSize or maxBatchRow.
            iniTable();
            buffer = new StringBuilder(1024);
        }

        public string ConStr
        {
            get
            {
                return m_con;
            }
        }

        public abstract bool DataHandle();

        protected virtual void iniTable()
        {
            dataTemp = new DataTable();
            // Column names must match the mappings in Save2DB. A value longer than MaxLength, or a
            // null CobjectType or CobjectId, is rejected by the DataTable when the row is filled.
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "Title", DataType = System.Type.GetType("System.String"), MaxLength = 500, AllowDBNull = true });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "CobjectType", DataType = System.Type.GetType("System.String"), MaxLength = 30, AllowDBNull = false });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "CobjectId", DataType = System.Type.GetType("System.String"), MaxLength = 30, AllowDBNull = false });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "CobjectCreateTime", DataType = System.Type.GetType("System.DateTime"),AllowDBNull = true });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "ParentId", DataType = System.Type.GetType("System.String"), MaxLength = 30, AllowDBNull = true });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "WriteTime", DataType = System.Type.GetType("System.DateTime"), AllowDBNull = true });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "LastUpdateTime", DataType = System.Type.GetType("System.DateTime"), AllowDBNull = true });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "IndexContent", DataType = System.Type.GetType("System.String") });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "StyleTypeID", DataType = System.Type.GetType("System.String") });
            dataTemp.Columns.Add(new DataColumn() { ColumnName = "CreatorTypeId", DataType = System.Type.GetType("System.String") });
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        protected void Save2DB()
        {
            if (dataTemp == null || dataTemp.Rows.Count == 0)
            {
                return;
            }

            // Opens its own connection from the stored connection string. Columns are mapped by
            // name, and each bulk copy may take up to 60 seconds.
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(this.ConStr))
            {
                bulkCopy.BatchSize = maxBatchRow;
                bulkCopy.BulkCopyTimeout = 60;
                bulkCopy.DestinationTableName = "dbo.CRM_FullIndexTables";

                bulkCopy.ColumnMappings.Add("Title", "Title");
                bulkCopy.ColumnMappings.Add("CobjectType", "CobjectType");
                bulkCopy.ColumnMappings.Add("CobjectId", "CobjectId");
                bulkCopy.ColumnMappings.Add("CobjectCreateTime", "CobjectCreateTime");
                bulkCopy.ColumnMappings.Add("ParentId", "ParentId");
                bulkCopy.ColumnMappings.Add("WriteTime", "WriteTime");
                bulkCopy.ColumnMappings.Add("LastUpdateTime", "LastUpdateTime");
                bulkCopy.ColumnMappings.Add("IndexContent", "IndexContent");
                bulkCopy.ColumnMappings.Add("StyleTypeID", "StyleTypeID");
                bulkCopy.ColumnMappings.Add("CreatorTypeId", "CreatorTypeId");
                bulkCopy.WriteToServer(dataTemp);
            }

            // Only reached after a successful write. If WriteToServer throws, the rows stay
            // buffered and the exception reaches the caller's DataHandle.
            dataTemp.Clear();
        }
    }
}
