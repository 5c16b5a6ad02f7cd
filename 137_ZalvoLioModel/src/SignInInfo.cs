using System.Collections.Generic;

namespace ZalvoLio.Model
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using ZalvoLio.Common.DataReader;

    /// <summary>
    /// 签到基类
    /// </summary>
    public class SignInInfo : GpsInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 评论人数量
        /// </summary>
        public int? ReplyAmount { get; set; }
        /// <summary>
        /// 赞数量
        /// </summary>
        public int? SupportAmount { get; set; }
        /// <summary>
        /// 赞的ID
        /// </summary>
        public int? SupportID { get; set; }
        // 附件信息
        public List<AnnexInfo> AnnexList { get; set; }
        //签到人头像。保存附件ID。
        public string HeadPhoto { get; set; }
        /// <summary>
        /// 签到和关联日程类型
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 对象类型
        /// </summary>
        public CrmBizObjectType ObjectType { get; set; }
        /// <summary>
        /// 相关领导
        /// </summary>
        public List<InterunitInfo> InterunitList { get; set; }
        /// <summary>
        /// 执行结果
        /// </summary>
        public List<ScheduleResultInfo> ResultList { get; set; }
        /// <summary>
        /// 初始化 SignInInfo 的新实例
        /// </summary>
        public SignInInfo() { }

        /// <summary>
        /// 初始化SignInInfo的新实例
        /// </summary>
        /// <param name="row">数据行</param>
        public SignInInfo(DataRow row)
        {
            // A null row leaves the instance empty, with ReplyAmount and SupportAmount still null
            // instead of zero.
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                TypeID = sqlReader.ReadString("TypeID");
                // ObjectType and ID take Value directly, so a null in either column throws here
                // instead of giving a default.
                this.ObjectType = (CrmBizObjectType)(sqlReader.ReadInt("ObjectType")).Value;
                ID = (sqlReader.ReadInt("ID")).Value;
                Creator = sqlReader.ReadString("Creator");
                SupportID = sqlReader.ReadInt("SupportID");
                CreatorName = sqlReader.ReadString("CreatorName");
                CreateDate = (sqlReader.ReadDateTime("CreateDate")).Value;
                Description = sqlReader.ReadString("Description");
                ReplyAmount = sqlReader.ReadInt("ReplyAmount");
                // A missing reply count is stored as zero, so callers can show the number without
                // a null check.
                if (ReplyAmount == null)
                {
                    ReplyAmount = 0;
                }
                SupportAmount = sqlReader.ReadInt("SupportAmount");
                // A missing support count is stored as zero, the same as the reply count.
                if (SupportAmount == null)
                {
                    SupportAmount = 0;
                }
                // Each coordinate column is read as a float and converted to a nullable double.
                Longitude = (double?)sqlReader.ReadFloat("Longitude");
                Latitude = (double?)sqlReader.ReadFloat("Latitude");
                GpsLongitude = (double?)sqlReader.ReadFloat("GpsLongitude");
                GpsLatitude = (double?)sqlReader.ReadFloat("GpsLatitude");
                Address = sqlReader.ReadString("Address");
                HeadPhoto = sqlReader.ReadString("HeadPhoto");
            }
        }
    }
}
