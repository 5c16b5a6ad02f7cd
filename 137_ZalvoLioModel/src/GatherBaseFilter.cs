/*
 * Search criteria for gather queries, held as plain settable properties; nothing here validates or
 * combines them.
 */
namespace ZalvoLio.Model
{
    public class GatherBaseFilter
    {
        public string ChvKeywords { get; set; }
        public string ChvInterunitTypeID { get; set; }
        public string ChvDepartment { get; set; }
        /// <summary>
        /// Date limits are held as strings, so parsing them into dates falls to whatever code
        /// consumes this filter.
        /// </summary>
        public string DtmDateLowerLimit { get; set; }
        public string DtmDateUpperLimit { get; set; }
        public string ChvEmployeeTypeID { get; set; }
        public string ChvSortField { get; set; }
        public string ChvCreatorTypeID { get; set; }
        public CheckStateType? ChvCheckState { get; set; }
        public SignStateType? ChvSignState { get; set; }
        public string HandlerTypeID { get; set; }
        public GatherType? GatherType { get; set; }
    }
}
