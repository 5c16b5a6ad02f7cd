/*
 * Describes one mobile app release kept in the CRM_MobileVersion table named by the Table
 * attribute: its id, edition type, app name, numeric version and display name, notes, a
 * current-version flag, file size, system requirements and a release date kept as text. It derives
 * from AnnexBase, and InitInfo exposes one instance as its Version.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;


namespace ZalvoLio.Mobile.Model {
     /// <summary>
     /// [DataContract] makes serialization opt-in, so a new property needs [DataMember] before it
     /// is sent. Version is an int, so releases compare numerically: 10 comes after 9, which a text
     /// comparison would not give.
     /// </summary>
     [DataContract]
    [Table("CRM_MobileVersion")]
        public class VersionInfo : AnnexBase {

        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String,true, true,true)]
        public string Id { get; set; }

        /// <summary>
        /// CRM类型
        /// </summary>
        [DataMember]
        [Field("VersionType", DataType.String,false, true)]
        public string VersionType { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        [Field("MobileName", DataType.String,false, true)]
        public string MobileName { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        [DataMember]
        [Field("Version", DataType.String,false, true)]
        public int Version { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        [DataMember]
        [Field("VersionName", DataType.String,false, true)]
        public string VersionName { get; set; }

        /// <summary>
        /// 版本描述
        /// </summary>
        [DataMember]
        [Field("Remark", DataType.String,false, true)]
        public string Remark { get; set; }

        /// <summary>
        /// 是否当前版本
        /// </summary>
        [DataMember]
        [Field("IsCurrent", DataType.String,false, true)]
        public bool IsCurrent { get; set; }


        /// <summary>
        /// 文件大小
        /// </summary>
        [DataMember]
        [Field("Size", DataType.String,false, true)]
        public string Size { get; set; }

        /// <summary>
        /// 系统要求
        /// </summary>
        [DataMember]
        [Field("SysRequirements", DataType.String,false, true)]
        public string SysRequirements { get; set; }

        /// <summary>
        /// 版本日期
        /// </summary>
        [DataMember]
        [Field("FatVersionDate", DataType.DateTime,false, true)]
        public string FatVersionDate { get; set; }


    }

}
