/*
 * Holds a template type's id, name and parent id with its child count and child sequence counter;
 * Name is the only validated field.
 */
using System;

using ZalvoLio.Common.Resources;
using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Required with AllowEmptyStrings false rejects a null, empty or whitespace-only Name using
    /// the REQUIRED_WFTYPENAME text; the other members carry no checks.
    /// </summary>
    [Serializable]
    public class WFTypeModel
    {
        /// <summary>
        /// 模板类型编号
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 模板类型名称
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceName = "REQUIRED_WFTYPENAME", ErrorMessageResourceType = typeof(UILang))]
        public string Name { get; set; }

        /// <summary>
        /// 父类型编号
        /// </summary>
        public string ParentTypeID { get; set; }

        /// <summary>
        /// 子类型总数
        /// </summary>
        public int SonNumber { get; set; }

        /// <summary>
        /// 子类型序号计数器
        /// </summary>
        public int SonCounter { get; set; }
    }
}
