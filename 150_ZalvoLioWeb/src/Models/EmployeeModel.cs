/*
 * Serializable view models for the organization structure. WFTypeModel holds a node's ID, a
 * required name, its parent type ID and two integer counters. EmployeeModel carries only an Id and
 * a Name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 组织架构模型类
    /// </summary>
    [Serializable]
    public class WFTypeModel
    {
        public string TypeID { get; set; }

        /// <summary>
        /// An empty string fails validation, and the message is read from the UILang resource
        /// REQUIRED_WFTYPENAME.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceName = "REQUIRED_WFTYPENAME", ErrorMessageResourceType = typeof(UILang))]
        public string Name { get; set; }

        public string ParentTypeID { get; set; }

        public int SonNumber { get; set; }

        public int SonCounter { get; set; }

    }

    [Serializable]
    public class EmployeeModel
    {
        #region 组织架构节点的

        [Display(Name = "Id")]
        public string Id { get; set; }

        [Display(Name = "Name")]
        public string Name { get; set; }

        #endregion
    }
}
