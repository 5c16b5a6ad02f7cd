/*
 * Column mapping for one entity property: its table, column, type name, key, identity and update
 * flags, and the PropertyInfo that MapConverter uses for reflective reads and writes.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
namespace ZalvoLio.Mobile.Map
{
    [DataContract]
    public class FieldInfo
    {
        [DataMember]
        public string Table { get; set; }

        [DataMember]
        public string Field { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public bool IsKey { get; set; }

        [DataMember]
        public bool IsIdentity { get; set; }

        [DataMember]
        public bool IsUpdate { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public PropertyInfo Property { get; set; }
    }
}
