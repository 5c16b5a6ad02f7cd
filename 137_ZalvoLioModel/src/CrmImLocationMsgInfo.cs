using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A shared location in a chat message: coordinates, map zoom and a readable label.
    /// </summary>
    [Serializable]
    public class CrmImLocationMsgInfo
    {
        /// <summary>
        /// Nothing in this class reads or sets MyProperty.
        /// </summary>
        public int MyProperty { get; set; }
        /// <summary>
        /// X坐标信息 
        /// </summary>
        public double Location_X { get; set; }
        /// <summary>
        /// Y坐标信息 
        /// </summary>
        public double Location_Y { get; set; }
        /// <summary>
        /// 地图缩放大小
        /// </summary>
        public double Scale { get; set; }
        /// <summary>
        /// 地理位置详细信息
        /// </summary>
        public string Label { get; set; }
    }
}
