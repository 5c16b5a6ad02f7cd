/*
 * Holds one member row of a dispatch scheme: the scheme's SchemeId, a UserRangeType kind, and the
 * identifier and display name of the chosen member.
 */
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    public class DistributionSchemeEmployeeInfo
    {
        /// <summary>
        /// 描述
        /// </summary>
        public DistributionSchemeEmployeeInfo()
        { }
        #region Model
        private int _id;
        private string _rangetypeid;
        private string _rangetypename;
        private UserRangeType _rangetype;
        /// <summary>
        /// This is a plain int while the scheme's Id is nullable, so it stays 0 until a caller
        /// copies in a real value.
        /// </summary>
        private int _schemeid;
        public int Id
        {
            set { _id = value; }
            get { return _id; }
        }
        public string RangeTypeId
        {
            set { _rangetypeid = value; }
            get { return _rangetypeid; }
        }
        public string RangeTypeName
        {
            set { _rangetypename = value; }
            get { return _rangetypename; }
        }
        public UserRangeType RangeType
        {
            set { _rangetype = value; }
            get { return _rangetype; }
        }
        public int SchemeId
        {
            set { _schemeid = value; }
            get { return _schemeid; }
        }
        #endregion Model
    }
}
