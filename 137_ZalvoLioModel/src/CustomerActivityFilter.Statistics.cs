/*
 * Declares four serializable filter classes, three for customer-activity statistics and one for
 * activity types, none of which adds members of its own, so each carries only what it inherits.
 * The activity-type filter derives from FilterBaseWithPager and the three statistics filters from
 * FilterBase.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Model
{
    #region Statistics过滤器
    [Serializable]
    public class CustomerActivityStatisticsFilter : FilterBase
    {
        public CustomerActivityStatisticsFilter()
        { }
    }
    [Serializable]
    public class CustomerDistributionInActivity_StatisticsFilter : FilterBase
    {
        public CustomerDistributionInActivity_StatisticsFilter()
        { }
    }
    [Serializable]
    public class CustomerDistributionInActivityState_StatisticsFilter : FilterBase
    {
        public CustomerDistributionInActivityState_StatisticsFilter()
        { }
    }
    [Serializable]
    public class CustomerActivityTypeFilter : FilterBaseWithPager
    {
        public CustomerActivityTypeFilter()
        { }
    }
    #endregion
}
