/*
 * Holds one kind of followed object as a code and its display name, read from two columns of a
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（MyConcernInfo）
    /// </summary>
    [Serializable]
    public class MyConcernInfo
    {
        public MyConcernInfo()
        {
        }

        /// <summary>
        /// A null row leaves both strings null. ObjectType is kept as the stored string and is not
        /// turned into an enum here.
        /// </summary>
        public MyConcernInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.ObjectType = reader.ReadString("ObjectType");
                this.ObjectTypeName = reader.ReadString("ObjectTypeName");
            }
        }

        public string ObjectType { get; set; }

        public string ObjectTypeName { get; set; }
    }
}
