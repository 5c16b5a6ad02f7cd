using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Web.Models {
    /// <summary>
    /// 通用模板Model
    /// </summary>
    [Serializable]
    public class TemplateModel {
        /// <summary>
        /// 模板ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        [Required(AllowEmptyStrings = false,
            ErrorMessageResourceType = typeof(TemplateManage),
            ErrorMessageResourceName = "TEMPLATE_NAME_NOTEMPTY")]
        [StringLength(50, ErrorMessageResourceType = typeof(TemplateManage),
            ErrorMessageResourceName = "TEMPLATE_OVER_LENGTH")]
        public string Name { get; set; }

        /// <summary>
        /// 模板内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 模板内容长度
        /// </summary>
        public int ContentLength { get; set; }

        /// <summary>
        /// 模板类型:受限于数据库抽屉表字段name类型比较短
        /// </summary>
        public int TemplateType { get; set; }
    }

    /// <summary>
    /// 经典语录model
    /// </summary>
    [Serializable]
    public class FamousWordsModel {
        /// <summary>
        /// 经典语录ID
        /// </summary>
        [Display(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// 经典语录内容
        /// </summary>
        [Display(Name = "Content")]
        public string Content { get; set; }
        
        /// <summary>
        /// 跳转值，web端是展示样式；mobile端ID需要转化为2016等
        /// </summary>
        [Display(Name = "Tick")]
        public int Tick { get; set; }

    }
}
