/*
 * Builds field mappings for a type from the TC_AppField rows that DbMap returns for the template,
 * so the columns come from database configuration and not from attributes.
 */
using System;
using System.Collections.Generic;



using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Map
{
    class MapDynamic : IMap
    {
        #region IMap 成员
        
        public List<FieldInfo> Get(Type type, DbTemplate formDef)
        {
            List<FieldInfo> fi = new List<FieldInfo>();//申请fieldInfo变量的空间

            //将field中数据映射到fieldInfo中，循环


            var fs = DbMap.GetMapInfo(formDef);

            if (fs != null)
            {
                foreach (var c in fs)
                {
                    //Type.GetProperty传入一个属性名称，返回该属性名称对应的信息(PropertyInfo对象)
                    var pro = type.GetProperty(c.MapProperty);

                    // The column falls back to MapProperty when DBField is empty. Every entry is
                    // marked non-identity and updatable.
                    FieldInfo f = new FieldInfo { Property = pro, 
                        Field = !string.IsNullOrEmpty(c.DBField) ? c.DBField : c.MapProperty,
                        Type = c.DBType, 
                        Name = c.MapProperty, 
                        Table = c.DBTable,
                        IsKey = Tool.GetFlag(c.DataFlag,DataFlag.IsDBPK),
                        IsIdentity = false, 
                        IsUpdate = true };

                    fi.Add(f);
                }
            }
            return fi;
        }

        #endregion
    }
}
