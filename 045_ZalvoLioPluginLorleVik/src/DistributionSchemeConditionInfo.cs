/*
 * Holds one condition row of a dispatch scheme, tying a scheme by SchemeId to a range kind and to
 * the identifier of the item chosen in that range.
 */
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    public class DistributionSchemeConditionInfo
    {
        /// <summary>
        /// 描述
        /// </summary>
        public DistributionSchemeConditionInfo()
        { }
        #region Model
        private int _id;
        private string _conditionrangetypeid;
        /// <summary>
        /// Defaults to 0, which no ConditionRangeType member uses, since its values start at 1.
        /// </summary>
        private ConditionRangeType _conditionrange;
        private int _schemeid;
        public int Id
        {
            set { _id = value; }
            get { return _id; }
        }
        public string ConditionRangeTypeId
        {
            set { _conditionrangetypeid = value; }
            get { return _conditionrangetypeid; }
        }

        /// <summary>
        /// The only auto-property here; it has no backing field.
        /// </summary>
        public string ConditionRangeName { get; set; }

        public ConditionRangeType ConditionRange
        {
            set { _conditionrange = value; }
            get { return _conditionrange; }

        }
        public int SchemeId
        {
            set { _schemeid = value; }
            get { return _schemeid; }
        }
        #endregion Model
    }
}
