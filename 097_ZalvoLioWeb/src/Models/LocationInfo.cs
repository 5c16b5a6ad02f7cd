using System.Collections.Generic;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 百度返回地理位置信息类型 用于适配器解析
    /// </summary>
    public class LocationInfo
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 获取坐标信息，转换成GCJ-02国测局火星坐标的
        /// </summary>
        public List<coords> result { get; set; }
    }

    /// <summary>
    /// 百度的坐标信息
    /// </summary>
    public class coords
    {
        /// <summary>
        /// The lower-case names match the keys in the location response, so renaming x or y would
        /// break parsing of that response.
        /// </summary>
        public double x { get; set; }
        public double y { get; set; }
    }  


}
