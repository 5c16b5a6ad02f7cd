/*
 * Converts between objects and ADO.NET data. A typed list becomes a DataTable with one column per
 * property, an object's public properties become Dapper parameters, and a data reader's current
 * result set is copied into a DataTable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Dapper;

namespace ZalvoLio.Frame.DapperDB
{
    public static class DapperHelper
    {
        public static DataTable ToDataTable<T>(this IList<T> list)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));

            DataTable table = new DataTable();

            for (int i = 0; i < properties.Count; i++)
            {

                PropertyDescriptor property = properties[i];

                // DataTable columns cannot hold Nullable<T>, so an int? property becomes an int
                // column.
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }

            // One buffer is refilled for each item and handed to Rows.Add.
            object[] values = new object[properties.Count];

            foreach (T item in list)
            {

                for (int i = 0; i < values.Length; i++)
                {
                    // Null property values are stored as DBNull.
                    values[i] = properties[i].GetValue(item) ?? DBNull.Value;
                }

                table.Rows.Add(values);
            }

            return table;
        }

        public static DynamicParameters GetParametersFromObject(this object obj, string[] propertyNamesToIgnore)
        {
            // A null ignore list is replaced so that Contains can run.
            if (propertyNamesToIgnore == null) propertyNamesToIgnore = new string[] { string.Empty };

            DynamicParameters props = new DynamicParameters();

            var properties = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var prop in properties)
            {
                if (!propertyNamesToIgnore.Contains(prop.Name))
                {
                    props.Add("@" + prop.Name, prop.GetValue(obj, null));
                }
            }
            return props;
        }

        public static DataTable ToDataTable(this IDataReader dataReader)
        {
            // 准备一个DataTable用来存放数据
            DataTable dataTableResult = new DataTable();
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                // 一次添加一个DataColumn
                dataTableResult.Columns.Add(dataReader.GetName(i), dataReader.GetFieldType(i));
            }

            while (dataReader.Read())
            {
                // 从IDataReader创建一个新的DataRow
                DataRow dataRow = dataTableResult.NewRow();
                // 手动复制每一个数据域
                for (int i = 0; i < dataReader.FieldCount; i++)
                {
                    dataRow[i] = dataReader[i];
                }
                dataTableResult.Rows.Add(dataRow);
                dataRow = null;
            }
            // The reader is closed here, so the caller cannot read further result sets from it.
            dataReader.Close();
            return dataTableResult;
        }
    }
}
