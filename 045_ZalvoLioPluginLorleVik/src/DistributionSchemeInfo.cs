/*
 * Describes a dispatch scheme: who created it and who last edited it, plus the member and
 * condition rows that make it up, each row carrying its own SchemeId.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 派工方案的实体类
    /// </summary>
    public class DistributionSchemeInfo
    {
        /// <summary>
        /// 描述
        /// </summary>
        public DistributionSchemeInfo()
        { }
        #region Model
        /// <summary>
        /// Nullable, so null is kept apart from 0; callers can test HasValue.
        /// </summary>
        private int? _id;
        private DateTime _createdate;
        private string _creatortypeid;
        private string _creatorname;
        /// <summary>
        /// A separate text form of the members; setting it does not touch
        /// DistributionSchemeEmployeeList, and setting the list does not touch it.
        /// </summary>
        private string _distributionschemeemployees;
        /// <summary>
        /// Both lists start null because the constructor creates nothing, so check them before
        /// iterating.
        /// </summary>
        private List<DistributionSchemeEmployeeInfo> _distributionschemeemployeelist;
        private List<DistributionSchemeConditionInfo> _distributionschemeconditionlist;
        public int? Id
        {
            set { _id = value; }
            get { return _id; }
        }
        public DateTime CreateDate
        {
            set { _createdate = value; }
            get { return _createdate; }
        }
        public string CreatorTypeId
        {
            set { _creatortypeid = value; }
            get { return _creatortypeid; }
        }
        public string CreatorName
        {
            set { _creatorname = value; }
            get { return _creatorname; }
        }
        public string DistributionSchemeEmployees
        {
            set { _distributionschemeemployees = value; }
            get { return _distributionschemeemployees; }
        }
        public List<DistributionSchemeEmployeeInfo> DistributionSchemeEmployeeList
        {
            set { _distributionschemeemployeelist = value; }
            get { return _distributionschemeemployeelist; }
        }
        public List<DistributionSchemeConditionInfo> DistributionSchemeConditionList
        {
            set { _distributionschemeconditionlist = value; }
            get { return _distributionschemeconditionlist; }
        }
        #endregion Model

        public string Subject { get; set; }
        public string EditorTypeId { get; set; }
        /// <summary>
        /// Like CreateDate, a non-nullable DateTime that reads DateTime.MinValue until assigned.
        /// </summary>
        public DateTime ModifyDate { get; set; }
        
    }
}
