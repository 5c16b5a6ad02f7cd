using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 字段排序数据类
    /// </summary>
    [Serializable]
    public class ColumnSortModel
    {
        /// <summary>
        /// 资源类型
        /// </summary>
        public CrmBizObjectType ResourceType { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        [Required(ErrorMessageResourceName = "COLUMNSORT_REQUIRED_TEMPLATEID", ErrorMessageResourceType = typeof(UILang))]
        public int TemplateId { get; set; }

        /// <summary>
        /// 字段ID
        /// </summary>
        [Required(ErrorMessageResourceName = "COLUMNSORT_REQUIRED_COLUMNID", ErrorMessageResourceType = typeof(UILang))]
        public int ColumnId { get; set; }

        /// <summary>
        /// 排序类型
        /// </summary>
        public string SortType { get; set; }
    }
}
