using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 附近生意对象查询条件：当前位置（经纬度、地址）、对象类型和关键字
    /// </summary>
    [Serializable]
    public class ObjectAddressInfoFilter : GpsInfo
    {
        /// <summary>
        /// 要查找的对象类型
        /// </summary>
        public CrmBizObjectType DestObjectType { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        public string KeyWord { get; set; }
    }
}
