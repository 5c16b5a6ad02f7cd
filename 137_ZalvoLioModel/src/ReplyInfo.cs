using ZalvoLio.Common.DataReader;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 回复清单项: 一条文章的通知人及其是否已回复 (BbsTopicManagerDAL.SelectReplyEmployee 的行)
    /// </summary>
    [Serializable]
    public class ReplyInfo
    {
        /// <summary>
        /// 人员Id
        /// </summary>
        public string EmployeeTypeID { get; set; }
        /// <summary>
        /// 人员名称
        /// </summary>
        public string EmployeeName { get; set; }
        /// <summary>
        /// 是否已回复 (reply 列: 1 已回复, 0 未回复)
        /// </summary>
        public bool? Reply { get; set; }

        public ReplyInfo() { }

        public ReplyInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                EmployeeName = reader.ReadString("EmployeeName");
                Reply = reader.ReadBool("reply");
            }
        }
    }
}
