using System;
using ZalvoLio.Model;
using System.Web;
using ZalvoLio.Common;


namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 此类仅作为对前台数据接受类型
    /// </summary>
    [Serializable]
   public class CheckSignModel
    {
        /// <summary>
        /// 检查签类型ID
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 检查签结果
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 附件信息
        /// </summary>
        public string AnnexInfo { get; set; }

    }
}
