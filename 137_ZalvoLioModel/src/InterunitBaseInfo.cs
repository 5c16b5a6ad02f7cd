/*
 * Longitude and Latitude are nullable float, unlike InterunitInfo's decimal ones, so copying
 * between them needs an explicit conversion.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户基本信息（地址与地图坐标），移动端更新客户地址时提交
    /// </summary>
    [Serializable]
    public class InterunitBaseInfo
    {
        public string TypeID { get; set; }

        public string FullAddress { get; set; }

        public float? Longitude { get; set; }

        public float? Latitude { get; set; }
    }
}
