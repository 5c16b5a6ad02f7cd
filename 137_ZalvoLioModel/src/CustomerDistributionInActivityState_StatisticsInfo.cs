/*
 * Serializable statistics type with no properties yet, only a parameterless constructor.
 */
using System;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class CustomerDistributionInActivityState_StatisticsInfo
    {
        public CustomerDistributionInActivityState_StatisticsInfo()
        {
        }
    }
}
