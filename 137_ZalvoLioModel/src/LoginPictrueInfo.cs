/*
 * Holds one login-page picture row. The ID and all dates are nullable and copied as the reader
 * returns them, so missing values stay null. ShowDate and CurShowDate are separate columns that
 * are read straight from the row with no comparison between them.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 登录页图片(CRM_LoginPicture 的一行)
    /// </summary>
    public class LoginPictrueInfo
    {
        public int? ID { get; set; }

        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 显示日期
        /// </summary>
        public DateTime? ShowDate { get; set; }

        public string CreatorTypeID { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// 当前显示日期
        /// </summary>
        public DateTime? CurShowDate { get; set; }

        public LoginPictrueInfo()
        { }

        /// <summary>
        /// A null row leaves every property null, the same as the parameterless constructor.
        /// </summary>
        public LoginPictrueInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                ID = reader.ReadInt("ID");
                CreateDate = reader.ReadDateTime("CreateDate");
                ShowDate = reader.ReadDateTime("ShowDate");
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                FileName = reader.ReadString("FileName");
                FilePath = reader.ReadString("FilePath");
                // CurShowDate comes from a column of that name in the result set; it is not
                // computed from ShowDate here.
                CurShowDate = reader.ReadDateTime("CurShowDate");
            }
        }
    }
}
