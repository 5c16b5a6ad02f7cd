using System.Collections.Generic;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 表单设计
    /// </summary>
    public class FormTemplateDesignModel
    {
        /// <summary>
        /// 表单对应的所有字段的信息
        /// </summary>
        public List<FormField> FormFieldsList { get; set; }

        /// <summary>
        /// 自定义的部分表单字段的HTML
        /// </summary>
        public string DesignHtml { get; set; }


        /// <summary>
        /// 表单对应的所有字段的扩展属性
        /// </summary>
        public string AllFieldCoProperties { get; set; }
    }
}
