using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Common part of the four region levels (country, province, city, district): the region ID as value,
    /// its name as text, and the display order.
    /// </summary>
    [Serializable]
    public class RegionBaseInfo
    {
        public int? value { get; set; }

        public string text { get; set; }

        public int? SortOrder { get; set; }

        public RegionBaseInfo()
        {
        }
    }
}
