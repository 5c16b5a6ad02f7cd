/*
 * Builds field mappings from attributes. Each public property that carries FieldAttribute becomes
 * a FieldInfo, and the type's TableAttribute supplies the table name. The template argument is not
 * read.
 */
using System;
using System.Collections.Generic;

using ZalvoLio.Mobile.Model;



namespace ZalvoLio.Mobile.Map
{
    class MapType : IMap
    {
        #region IMap 成员

        public List<FieldInfo> Get(Type type, DbTemplate templateDef)
        {
            List<FieldInfo> fi = new List<FieldInfo>();
            foreach (var c in type.GetProperties())
            {
                FieldAttribute fa = Attribute.GetCustomAttribute(c, typeof(FieldAttribute)) as FieldAttribute;
                if (fa != null)
                {
                    FieldInfo f = new FieldInfo { Property = c, Field = fa.Name, Type = fa.Type.ToString(), Name = c.Name, IsIdentity = fa.IsIdentity, IsKey = fa.IsKey, IsUpdate = fa.IsUpdate };

                    // The table attribute is looked up again for each mapped property. Without it,
                    // Table stays unset.
                    TableAttribute ta = Attribute.GetCustomAttribute(type, typeof(TableAttribute)) as TableAttribute;
                    if (ta != null)
                    {
                        f.Table = ta.Name;
                    }

                    fi.Add(f);
                }
            }
            return fi;
        }

        #endregion
    }
}
