/*
 * Holds one mobile app version row for a download page. The row constructor copies each column of
 * the same name. It turns a null Version into 0 and a null IsCurrent into false, while the version
 * date stays nullable. Version is an integer number and VersionName its readable label, and Size
 * is free text, not a number.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 手机端版本(CRM_MobileVersion 的一行),供下载页显示
    /// </summary>
    public class MobileVersionInfo
    {
        public string Id { get; set; }

        /// <summary>
        /// CRM类型
        /// </summary>
        public string VersionType { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string MobileName { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; set; }

        /// <summary>
        /// 版本描述
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否当前版本
        /// </summary>
        public bool IsCurrent { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// 系统要求
        /// </summary>
        public string SysRequirements { get; set; }

        /// <summary>
        /// 版本日期
        /// </summary>
        public DateTime? FatVersionDate { get; set; }

        public MobileVersionInfo()
        { }

        /// <summary>
        /// A null row leaves the strings null, Version at 0, IsCurrent false and FatVersionDate
        /// null.
        /// </summary>
        public MobileVersionInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                Id = reader.ReadString("Id");
                VersionType = reader.ReadString("VersionType");
                MobileName = reader.ReadString("MobileName");
                // Version is an int, so a missing value reads as 0 and cannot be told apart from a
                // stored 0.
                Version = reader.ReadInt("Version") ?? 0;
                VersionName = reader.ReadString("VersionName");
                Remark = reader.ReadString("Remark");
                // Null becomes false, so a row without the flag is not treated as the current
                // version.
                IsCurrent = reader.ReadBool("IsCurrent") ?? false;
                Size = reader.ReadString("Size");
                SysRequirements = reader.ReadString("SysRequirements");
                // Kept nullable; no fallback date is put in when the column is empty.
                FatVersionDate = reader.ReadDateTime("FatVersionDate");
            }
        }
    }
}
