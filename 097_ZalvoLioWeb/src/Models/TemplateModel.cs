/*
 * Carries a template's id, name, content, length and type; only Name is validated, with messages
 * taken from the TemplateManage resources.
 */
using ZalvoLio.Common.Resources;
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// An empty or blank Name fails Required because AllowEmptyStrings is false, and a 51-character
    /// Name fails StringLength; ContentLength is set independently and is not computed from Content
    /// here.
    /// </summary>
    [Serializable]
    public class TemplateModel
    {
        /// <summary>
        /// 模板ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceName = "TEMPLATE_NAME_NOTEMPTY", ErrorMessageResourceType = typeof(UILang.TemplateManage))]
        [StringLength(50, ErrorMessageResourceName = "TEMPLATE_OVER_LENGTH", ErrorMessageResourceType = typeof(UILang.TemplateManage))]
        public string Name { get; set; }

        /// <summary>
        /// 模板内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 内容长度
        /// </summary>
        public int ContentLength { get; set; }

        /// <summary>
        /// 控件类型
        /// </summary>
        public int TemplateType { get; set; }

 
    }
}
