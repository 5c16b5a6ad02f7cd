/*
 * Builds a notepad entry from a data row, reading the content, ID, importance, done state and
 * object type ID. The Object enum is not read and is left for callers to set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（NotepadInfo）
    /// </summary>
    [Serializable]
    public class NotepadInfo
    {
        public NotepadInfo()
        {
        }

        public NotepadInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Content = reader.ReadString("Content");
                this.ID = reader.ReadInt("ID");
                // Important turns a null into false, but IsDone keeps null, so IsDone can be true,
                // false or unknown.
                this.Important = reader.ReadBool("Important") ?? false;
                this.IsDone = reader.ReadBool("IsDone");
                this.ObjectTypeID = reader.ReadString("ObjectTypeID");
            }
        }

        public string Content { get; set; }

        public int? ID { get; set; }

        public bool Important { get; set; }

        public bool? IsDone { get; set; }

        public CrmBizObjectType? Object { get; set; }

        public string ObjectTypeID { get; set; }
    }
}
