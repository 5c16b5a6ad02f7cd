using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One related-object tab of the customer page: the site-wide setting (Checked, Required, Order) and the
    /// current user's own choice (UserChecked, UserVisibled).
    /// </summary>
    [Serializable]
    public class CoObjectConfigItemInfo
    {
        public int ID { get; set; }

        public string EnName { get; set; }

        public string CnName { get; set; }

        public CrmBizObjectType Type { get; set; }

        public bool Checked { get; set; }

        public bool Required { get; set; }

        public int Order { get; set; }

        public bool UserChecked { get; set; }

        public bool UserVisibled { get; set; }

        public CoObjectConfigItemInfo()
        {
        }
    }
}
