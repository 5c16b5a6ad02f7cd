using System;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Search criteria for uploaded files. StarDate and EndDate are plain strings, so date parsing
    /// and any empty value are handled by whoever reads them.
    /// </summary>
    [Serializable]
    public class UploadFileModel
    {
        /// <summary>
        /// 文件标题或内容
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 模块
        /// </summary>
        public string Module { get; set; }

        /// <summary>
        /// 排序类型
        /// </summary>
        public string SortType { get; set; }
        
        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StarDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string Creater { get; set; }
        /// <summary>
        /// 文档编号
        /// </summary>
        public string TypeNum { get; set; }
    }
}
