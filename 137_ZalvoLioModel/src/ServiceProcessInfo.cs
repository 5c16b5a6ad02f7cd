/*
 * Holds one service process record with its signature, response and status details, plus location
 * and schedule fields. The DataRow constructor fills only the stored record columns; the fee,
 * price, classification, location and schedule fields keep their defaults until callers set them.
 * Several dates use JsonChinaDateTimeConverter when serialized with Json.NET, while the rest keep
 * default handling.
 */
using System;
using Newtonsoft.Json;
using ZalvoLio.Common.JSON;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务记要信息
    /// </summary>
    [Serializable]
    public class ServiceProcessInfo : EntityBase
    {
        /// <summary>
        /// 签字时间
        /// </summary>
        public DateTime? SignatureDate { get; set; }

        /// <summary>
        /// 签字
        /// </summary>
        public string Signature { get; set; }
        /// <summary>
        /// 序列
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 服务内容
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 反馈时间
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateTimeConverter))]
        public DateTime? ResponseDate { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 建立者
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 服务记要类型
        /// </summary>
        public string ServiceTypeID { get; set; }

        /// <summary>
        /// 服务状态
        /// </summary>
        public int? ServiceStatus { get; set; }

        /// <summary>
        /// 服务质量
        /// </summary>
        public int? ServiceQuality { get; set; }
        /// <summary>
        /// 服务结果
        /// </summary>
        public string ServiceResult { get; set; }
        /// <summary>
        /// 服务经办人ID
        /// </summary>
        public string ServiceEmployeeTypeID { get; set; }
        /// <summary>
        /// 服务收费
        /// </summary>
        public ServiceFeeInfo ServiceFee { get; set; }

        /// <summary>
        /// 服务经办人名称
        /// </summary>
        public string ServiceEmployeeName { get; set; }
        /// <summary>
        /// 服务状态名称
        /// </summary>
        public string StatusName { get; set; }

        /// <summary>
        /// 客户质量名称
        /// </summary>
        public string QualityName { get; set; }
        /// <summary>
        /// No column is read into this flag below, so it starts false on both constructors and
        /// changes only when a caller or a deserializer sets it.
        /// </summary>
        public bool ToSchedule { get; set; }

        /// <summary>
        /// 服务价格
        /// </summary>
        public decimal? ServicePrice { get; set; }

        /// <summary>
        /// 服务分类1
        /// </summary>
        public int? Classification1 { get; set; }

        //经度
        public double Longitude { get; set; }
        //纬度
        public double Latitude { get; set; }
        /// <summary>
        /// 服务地点
        /// </summary>
        public string AdressName { get; set; }
        /// <summary>
        /// 开始时间（转为日程）
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateTimeConverter))]
        public DateTime? BeginDate { get; set; }
        /// <summary>
        /// 结束时间（转为日程）
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateTimeConverter))]
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 主题（转为日程）
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 偏好（转为日程异常）
        /// </summary>
        public int? ScheudleType { get; set; }
        /// <summary>
        /// 日程主持人（转为日程异常）
        /// </summary>
        public string ScheduleZXR { get; set; }
        /// <summary>
        /// 全拖（转为日程）
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateTimeConverter))]
        public DateTime? AllDayDate { get; set; }
        /// <summary>
        /// 全拖（转为日程）
        /// </summary>
        public bool AllDay { get; set; }
        /// <summary>
        /// Leaves every property at its default: null for nullable types and strings, zero for
        /// Longitude and Latitude, and false for ToSchedule and AllDay.
        /// </summary>
        public ServiceProcessInfo()
        { 
        }
        /// <summary>
        /// A null row gives the same result as the parameterless constructor. Otherwise fifteen
        /// columns are read into nullable or string properties, and no .Value unwrapping occurs.
        /// </summary>
        public ServiceProcessInfo(DataRow row)
        {
            if (row != null)
            {
                // The shared field reader wraps the row, so each column is fetched by name through
                // typed Read calls.
                ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
                ID = dr.ReadInt("ID");
                Description = dr.ReadString("Description");
                // ResponseDate is one of the converter-annotated dates, so the value read here is
                // what JsonChinaDateTimeConverter handles when Json.NET writes or reads this
                // property.
                ResponseDate = dr.ReadDateTime("ResponseDate");
                // CreateDate has no converter attribute, so Json.NET writes it in its default date
                // form.
                CreateDate = dr.ReadDateTime("CreateDate");
                TypeID = dr.ReadString("TypeID");
                CreatorTypeID = dr.ReadString("CreatorTypeID");
                ServiceTypeID = dr.ReadString("ServiceTypeID");
                // Only the quality name comes from the row; ServiceQuality keeps its default null
                // here.
                ServiceStatus = dr.ReadInt("ServiceStatus");
                ServiceResult = dr.ReadString("ServiceResult");
                ServiceEmployeeTypeID = dr.ReadString("ServiceEmployeeTypeID");
                ServiceEmployeeName = dr.ReadString("ServiceEmployeeName");
                StatusName = dr.ReadString("StatusName");
                QualityName = dr.ReadString("QualityName");
                Signature = dr.ReadString("Signature");
                SignatureDate = dr.ReadDateTime("SignatureDate");
            }
        }
    }
}
