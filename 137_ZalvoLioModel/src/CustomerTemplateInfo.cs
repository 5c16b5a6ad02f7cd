/*
 * Adds a boolean enabled flag on top of the base template, built from the base class's own numeric
 * Flag.
 */
using System;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户资料菜单模板。
    /// </summary>
    [Serializable()]
    public class CustomerTemplateInfo : CRMSystemTemplateInfo
    {

        /// <summary>
        /// 启用的(true)、不启用的(false)，默认为true。
        /// </summary>
        public bool Flag { get; set; }

        public CustomerTemplateInfo() { }
        public CustomerTemplateInfo(System.Data.DataRow row)
            : base(row)
        {
            // base.Flag is the inherited member that this bool hides, already filled by base(row);
            // only 1 gives true, any other value false.
            this.Flag = base.Flag == 1;
        }
    }
}
