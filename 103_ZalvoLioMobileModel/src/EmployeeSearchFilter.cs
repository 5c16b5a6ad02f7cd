/*
 * Carries the criteria for an employee search as one serializable object: text and group filters,
 * paging values and boolean switches, each tagged with a Field key and data type.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    public class EmployeeSearchFilter : AnnexBase
    {
        [DataMember]
        [Field("CommonPersonalGroupType", DataType.String)]
        public string CommonPersonalGroupType { get; set; }

        /// <summary>
        /// The Field key is CommonPersonalGroupTypeID with declared type String, which matches
        /// neither the property name nor its nullable int type, so anything mapping by Field
        /// metadata sees that key rather than CommonPersonalGroupID.
        /// </summary>
        [DataMember]
        [Field("CommonPersonalGroupTypeID", DataType.String)]
        public int? CommonPersonalGroupID { get; set; }

        [DataMember]
        [Field("CheckRightTypeStr", DataType.String)]
        public string CheckRightTypeStr { get; set; }

        [DataMember]
        [Field("Keywords", DataType.String)]
        public string Keywords { get; set; }

        [DataMember]
        [Field("DepartmentID", DataType.String)]
        public string DepartmentID { get; set; }
        
        [DataMember]
        [Field("EmployeeClassID", DataType.Int32)]
        public int? EmployeeClassID { get; set; }

        /// <summary>
        /// PageIndex, PageSize and TotalCount are plain ints, so an unset filter carries 0 for
        /// each, and nothing in this class checks their range.
        /// </summary>
        [DataMember]
        [Field("PageIndex", DataType.Int32)]
        public int PageIndex { get; set; }
        
        [DataMember]
        [Field("PageSize", DataType.Int32)]
        public int PageSize { get; set; }

        [DataMember]
        [Field("TotalCount", DataType.Int32)]
        public int TotalCount { get; set; }

        /// <summary>
        /// This switch and the ones below it, through OnlyHasCheckRight, are plain bools that
        /// default to false when not set.
        /// </summary>
        [DataMember]
        [Field("Includeself", DataType.Boolean)]
        public bool Includeself { get; set; }

        [DataMember]
        [Field("IncludeAdmin", DataType.Boolean)]
        public bool IncludeAdmin { get; set; }

        [DataMember]
        [Field("OnlyOperator", DataType.Boolean)]
        public bool OnlyOperator { get; set; }

        [DataMember]
        [Field("OnlyActive", DataType.Boolean)]
        public bool OnlyActive { get; set; }

        [DataMember]
        [Field("ExcludeIds", DataType.String)]
        public string ExcludeIds { get; set; }

        [DataMember]
        [Field("CurrentUserID", DataType.String)]
        public string CurrentUserID { get; set; }

        [DataMember]
        [Field("OnlyHasCheckRight", DataType.Boolean)]
        public bool OnlyHasCheckRight { get; set; }
    }
}
