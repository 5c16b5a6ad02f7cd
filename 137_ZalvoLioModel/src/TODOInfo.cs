/*
 * A to-do entry with an object type, TypeID, content, creator and head picture; the row
 * constructor fills only CreatorTypeID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（TODOInfo）
    /// </summary>
    [Serializable]
    public class TODOInfo
    {
        public TODOInfo()
        {
        }

        public TODOInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                // The column is checked first because DataRow's indexer throws for an unknown
                // column; a DBNull value becomes an empty string through ToString.
                if (dr.Table.Columns.Contains("CreatorTypeID")) CreatorTypeID = dr["CreatorTypeID"].ToString();

            }
        }

        public CrmBizObjectType ObjectType { get; set; }

        public string TypeID { get; set; }

        public string Content { get; set; }

        public string CreatorTypeID { get; set; }

        public string HeadPicture { get; set; }
    }
}
