/*
 * Extends MailInfo with the contact and company ids and names, attachment path, mail id, flag,
 * size and mail setting id of an outgoing mail record. The DataRow constructor lets the base class
 * read its own columns first, then reads this class's columns from the same row.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class CoOutMailInfo:MailInfo
    {
        public string InterunitTypeID { get; set; }

        public string LinkManTypeID { get; set; }

        public string InterunitName { get; set; }

        public string LinkManName { get; set; }

        public int MailID { get; set; }

        public int Flag { get; set; }

        public string AttachFilePath { get; set; }

        /// <summary>
        /// 邮件大小，有系统自动计算
        /// </summary>
        public int MailSize { get; set; }

        /// <summary>
        /// 邮箱设置内码
        /// </summary>
        public int MailSettingID { get; set; }

        public CoOutMailInfo() { }

        /// <summary>
        /// base(row) is called even when row is null; the check below guards only the columns that
        /// this class reads.
        /// </summary>
        public CoOutMailInfo(DataRow row)
            : base(row)
        {
            if (row != null)
            {
                // value is a nullable int reused for each integer column, and every null read
                // becomes 0.
                int? value = null;
                var reader = DbFieldReaderFactory.CreateReader(row);
                InterunitTypeID = reader.ReadString("InterunitTypeID");
                LinkManTypeID = reader.ReadString("LinkManTypeID");
                InterunitName = reader.ReadString("InterunitName");
                LinkManName = reader.ReadString("LinkManName");
                AttachFilePath = reader.ReadString("AttachFilePath");
                value = reader.ReadInt("MailID");
                MailID = value.HasValue ? value.Value : 0;
                value = reader.ReadInt("Flag");
                Flag = value.HasValue ? value.Value : 0;
                // MailSize and MailSettingID are read from the row.
                value = reader.ReadInt("MailSize");
                MailSize = value.HasValue ? value.Value : 0;
                value = reader.ReadInt("MailSettingID");
                MailSettingID = value.HasValue ? value.Value : 0;
            }
        }
    }
}
