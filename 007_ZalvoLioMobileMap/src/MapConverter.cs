/*
 * Converts between entities and DataTables using field mappings. GetPropertyData uses MapType when
 * there is no template and MapDynamic when there is one. ToList turns query rows into Unchanged
 * entities. ToDataTable turns changed entities into rows whose DataRowState matches each entity's
 * RowState, so adapter commands built from the same mappings can apply them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Map
{
    static class MapConverter
    {
        public static List<FieldInfo> GetPropertyData(Type type, DbTemplate templateDef)
        {
            IMap map=null;
            if(templateDef==null)
            {
                 map = new MapType();
            }
            else
            {
                map = new MapDynamic();
 
            }
            return map.Get(type, templateDef);
        }
        /// <summary>
        /// 将DataTable转换为List,并加入到result列表
        /// </summary>
        public static void ToList(this DataTable dataTable, Type type,DbTemplate templateDef, List<object> result)
        {
            if (dataTable!=null)
            {
                List<FieldInfo> propertyList = GetPropertyData(type, templateDef);
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Each row gets a fresh instance of type. The type has to derive from
                    // EntityBase and have a parameterless constructor.
                    EntityBase entity = Activator.CreateInstance(type) as EntityBase;
                    entity.RowState = RowState.Unchanged;
                    foreach (FieldInfo p in propertyList)
                    {
                        // A value is copied only when the column exists, the property is writable
                        // and the cell is not DBNull. Missing or null columns keep the entity's
                        // default values.
                        if (dataTable.Columns.IndexOf(p.Field) != -1 && p.Property.CanWrite&&!(DBNull.Value.Equals(dr[p.Field])))
                        {                              
                            if (p.IsIdentity)
                            {
                                // Identity values are stored as strings; for example, 42 becomes
                                // "42".
                                p.Property.SetValue(entity, dr[p.Field].ToString(),null);
                            }
                            else if(p.Type==DataType.DateTime.ToString())
                            {
                                p.Property.SetValue(entity, ((DateTime)(dr[p.Field])).ToCommonFormat(), null);
                            }
                            else if (p.Type == DataType.Boolean.ToString())
                            {
                                p.Property.SetValue(entity, Convert.ToBoolean(dr[p.Field]), null);
                            }
                            else
                            {
                                // Currency columns are converted to decimal only for
                                // template-based mapping; otherwise the raw cell value is
                                // assigned.
                                p.Property.SetValue(entity, templateDef==null||p.Type!=DataType.Currency.ToString()?dr[p.Field]:Convert.ToDecimal(dr[p.Field]), null);
                            }
                        }
                    }
                    // When the template names a table, the entity has to be a DynamicObj, which
                    // keeps that table name in DBTable.
                    if (templateDef != null&&!string.IsNullOrEmpty(templateDef.Table))
                    {
                        DynamicObj dynamicObj = entity as DynamicObj;
                        dynamicObj.DBTable = templateDef.Table;
                        
                    }
                    result.Add(entity);
                }
            }
        }
        /// <summary>
        /// 将可枚举的EntityBase转换为DataTable
        /// </summary>
        public static DataTable ToDataTable(this IEnumerable<object> list,DbTemplate templateDef)
        {
            // A null or empty sequence yields null, not an empty table.
            if (list != null && list.Count() > 0)
            {
                DataTable result = ConvertDataTable(list, templateDef);
                // AcceptChanges first makes every row Unchanged, because SetAdded and SetModified
                // work only on Unchanged rows. SetRowState then restores each entity's state.
                result.AcceptChanges();
                SetRowState(result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// 设置DataRow状态
        /// </summary>
        /// <param name="dt"></param>
        private static void SetRowState(DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                // RowError carries the entity's RowState name from ConvertDataTable; for example,
                // "Modified" leads to SetModified. The text is cleared once it has been read.
                RowState state=(RowState)Enum.Parse(typeof(RowState),dr.RowError);
                switch (state)
                {
                    case RowState.Added:
                        dr.SetAdded();
                        break;
                    case RowState.Modified:
                        dr.SetModified();
                        break;
                    case RowState.Deleted:
                        dr.Delete();
                        break;
                }
                dr.RowError = null;
            }
        }
        
        /// <summary>
        /// 将IEnumerable<EntityBase>转换为DataTable
        /// </summary>
        private static DataTable ConvertDataTable(IEnumerable<object> list, DbTemplate templateDef)
        {
            Type type = list.First().GetType();
            System.Reflection.PropertyInfo rowState = type.GetProperty("RowState");

            DataTable dataTable = new DataTable();
            /**仅返回IsUpdate为true的属性**/
            List<FieldInfo> propertyList = GetPropertyData(type,templateDef).
                Where(p => p.IsUpdate).ToList();
            bool hasIdentity = false;
            foreach (FieldInfo p in propertyList)
            {
                if (p.IsIdentity)
                {
                    // Identity columns are typed int whatever the property type is, and their
                    // values are converted with Convert.ToInt32 further down.
                    dataTable.Columns.Add(p.Field, typeof(int));
                    hasIdentity = true;
                }
                else
                {
                    // A generic property type uses its first type argument, so Nullable<int>
                    // becomes an int column, because DataTable columns do not accept Nullable
                    // types.
                    dataTable.Columns.Add(p.Field, p.Property.PropertyType.IsGenericType ? p.Property.PropertyType.GetGenericArguments()[0] : p.Property.PropertyType);
                }
            }
            foreach (object item in list)
            {
                EntityBase eb = item as EntityBase;
                // Without an identity column, every entity needs an Id. With one, only Modified
                // and Deleted entities do, so Added entities may have none.
                if (!hasIdentity || (hasIdentity&& (eb.RowState == RowState.Modified || eb.RowState == RowState.Deleted)))
                {
                    if (string.IsNullOrEmpty(eb.Id))
                    {
                        throw new Exception("出错：对象的主键属性值为null");
                    }
                }
                // Unchanged entities get no row at all.
                if (eb.RowState!=RowState.Unchanged)
                {
                    DataRow dr = dataTable.NewRow();
                    // The state name is held in RowError until SetRowState applies it after
                    // AcceptChanges.
                    dr.RowError = eb.RowState.ToString();
                    foreach (FieldInfo p in propertyList)
                    {                         
                         object value = p.Property.GetValue(item, null);
                         if (value != null)
                         {
                             dr[p.Field] = p.IsIdentity ? Convert.ToInt32(value) : value;
                         }
                         else
                         {
                             // Null property values are stored as DBNull.
                             dr[p.Field] = DBNull.Value;
                         }  
                    }
                    dataTable.Rows.Add(dr);
                }
            }
            return dataTable;
        }
    }
}
