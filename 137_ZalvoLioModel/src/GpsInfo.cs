using System;

namespace ZalvoLio.Model
{
    ///<summary>
    /// 签到位置数据信息
    ///</summary>
    [Serializable]
    public class GpsInfo : EntityBase
    {
        /// <summary>
        /// Leaves all four coordinates and the address null, so a new instance holds no recorded
        /// position until the properties are set.
        /// </summary>
        public GpsInfo()
        {
        }
        /// <summary>
        /// 经度
        /// </summary>
        public double? Longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public double? Latitude { get; set; }
        /// <summary>
        /// 地球坐标
        /// </summary>
        public double? GpsLongitude { get; set; }
        ///<summary>
        /// 地球坐标
        ///</summary>
        public double? GpsLatitude { get; set; }
        /// <summary>
        /// 具体位置
        /// </summary>
        public string Address { get; set; }

    }
}
