/*
 * Holds one result entry recorded against a schedule, with its creator, timestamp, location and
 * attachments. The row constructor copies columns into properties. It then builds a display date
 * string from the parsed creation time and packs the coordinate and address columns into a new
 * GpsInfo.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    using ZalvoLio.Common.Util;

    /// <summary>
    /// 日程结果
    /// </summary>
    public class ScheduleResultInfo
    {
        /// <summary>
        ///  结果ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 记录ID
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 结果说明
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorTypeId { get; set; }
        /// <summary>
        /// 创建人名称
        /// </summary>
        public string CreateName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 创建时间转换为CRM格式
        /// </summary>
        public string CreateCRMDate { get; set; }
        /// <summary>
        /// 协助方式
        /// </summary>
        public string CoActionTypeID { get; set; }
        /// <summary>
        /// 结果描述类型，0：表示日报描述，1：表示签到描述
        /// </summary>
        public string resultType { get; set; }
        /// <summary>
        /// 创建人头像
        /// </summary>
        public string HeadPhoto { get; set; }
        /// <summary>
        /// 结果描述Gps
        /// </summary>
        public GpsInfo ResultGps { get; set; }
        /// <summary>
        /// 附件集
        /// </summary>
        public System.Collections.Generic.List<AnnexInfo> AnnexList { get; set; }

        /// <summary>
        /// Leaves every property null, including ResultGps and AnnexList.
        /// </summary>
        public ScheduleResultInfo() { }

        public ScheduleResultInfo(DataRow row)
        {
            // A null row skips all reads. AnnexList is not filled by this constructor in either
            // case.
            if (row != null)
            {
                var sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.ID = sqlReader.ReadInt("ID");
                this.TypeID = sqlReader.ReadString("typeId");
                // Several columns differ from their properties: result feeds Content, coTypeID
                // feeds CoActionTypeID, and AdressName feeds the GPS Address.
                this.Content = sqlReader.ReadString("result");
                this.CreatorTypeId = sqlReader.ReadString("CreatorTypeId");
                this.CreateName = sqlReader.ReadString("CreateName");
                this.CoActionTypeID = sqlReader.ReadString("coTypeID");
                this.resultType = sqlReader.ReadString("resultType");
                // Calling .Value throws InvalidOperationException when CreateDate is empty, so the
                // column is required even though the property is nullable.
                this.CreateDate = sqlReader.ReadDateTime("CreateDate").Value;
                // This must follow the CreateDate assignment, because the formatted string is
                // built from the value just read.
                this.CreateCRMDate = CRMBusinessUtil.ToCRMDateTime(CreateDate, false);
                HeadPhoto = sqlReader.ReadString("HeadPhoto");
                // ResultGps is created for every non-null row, even when the coordinate and
                // address columns are empty, so callers get a GpsInfo rather than null.
                ResultGps = new GpsInfo
                {
                    Longitude = sqlReader.ReadDouble("Longitude"),
                    Latitude = sqlReader.ReadDouble("Latitude"),
                    GpsLongitude = sqlReader.ReadDouble("GpsLongitude"),
                    GpsLatitude = sqlReader.ReadDouble("GpsLatitude"),
                    Address = sqlReader.ReadString("AdressName"),
                };
            }
        }
    }
}
