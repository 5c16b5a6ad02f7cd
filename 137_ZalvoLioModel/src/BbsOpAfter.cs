/*
 * A serializable carrier of settable values with no logic: nothing here fills, checks or defaults
 * them, so callers set and read each one directly.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（BbsOpAfter）
    /// </summary>
    [Serializable]
    public class BbsOpAfter
    {
        /// <summary>
        /// Both experience ints default to 0 when unset, while DataType below is nullable and stays
        /// null.
        /// </summary>
        public int BBS_ADD_EXP { get; set; }

        public int BBS_REPLY_EXP { get; set; }

        public string ColumnTypeID { get; set; }

        public int? DataType { get; set; }

        public string DescriptionLeft { get; set; }

        public string GroupID { get; set; }

        public bool IsSendPost { get; set; }

        public bool IsSendReply { get; set; }

        public string ParentSubject { get; set; }

        public string ParentTypeID { get; set; }

        public string ReceiveTypeID { get; set; }

        public string SelDepartment { get; set; }

        public int SelMes { get; set; }

        public string Subject { get; set; }

        public bool Subscribe { get; set; }

        public string TypeID { get; set; }
    }
}
