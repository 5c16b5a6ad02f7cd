/*
 * Holds two serializable data classes with no behaviour: one with three display-labelled strings,
 * and one naming a template column and its sort settings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 将要审批的对象模型
    /// </summary>
    [Serializable]
    public class ForCheckAndSignModel
    {

        [Display(Name = "TypeId")]
        public string TypeId { get; set; }

        [Display(Name = "Name")]
        public string Name { get; set; }

        [Display(Name = "Content")]
        public string Content { get; set; }

    }

    [Serializable]
    public class ColumnSortModel
    {
        /// <summary>
        /// Takes its values from the model layer's CrmBizObjectType enum.
        /// </summary>
        public CrmBizObjectType ResourceType { get; set; }

        /// <summary>
        /// Validation messages come from the UILang resource entries named here.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(UILang), ErrorMessageResourceName = "COLUMNSORT_REQUIRED_TEMPLATEID")]
        public int TemplateId { get; set; }

        [Required(ErrorMessageResourceType = typeof(UILang), ErrorMessageResourceName = "COLUMNSORT_REQUIRED_COLUMNID")]
        public int ColumnId { get; set; }

        /// <summary>
        /// Unvalidated string; any value, null included, is accepted.
        /// </summary>
        public string SortType { get; set; }
    }
    
}
