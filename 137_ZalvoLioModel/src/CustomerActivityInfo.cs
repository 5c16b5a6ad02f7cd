using System;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    #region Statistics业务对象信息
    /// <summary>
    /// Holds no data members yet; only the type exists.
    /// </summary>
    [Serializable]
    public class CustomerActivityStatisticsInfo
    {
        public CustomerActivityStatisticsInfo()
        { }
    }
    /// <summary>
    /// Holds no data members yet; only the type exists.
    /// </summary>
    [Serializable]
    public class CustomerDistributionInActivity_StatisticsInfo
    {
        public CustomerDistributionInActivity_StatisticsInfo()
        { }
    }
    /// <summary>
    /// A marketing activity as the activity pages post and list it.
    /// </summary>
    [Serializable]
    public class CustomerActivityInfo
    {
        public CustomerActivityInfo()
        { }
    }
    /// <summary>
    /// A marketing activity type as the activity-type pages post and list it.
    /// </summary>
    [Serializable]
    public class CustomerActivityTypeInfo
    {
        public CustomerActivityTypeInfo()
        { }
    }
    #endregion
}
