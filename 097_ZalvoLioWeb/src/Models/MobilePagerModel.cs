using System;

namespace ZalvoLio.Web.Models
{
    [Serializable]
    public class MobilePagerModel
    {
        /// <summary>
        /// 总记录条数
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>
        /// 每页显示条数
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 当前页
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// 上一页URL
        /// </summary>
        public string PreviousURL { get; set; }

        /// <summary>
        /// 下一页URL
        /// </summary>
        public string NextURL { get; set; }

        /// <summary>
        /// 是否是ajax连接
        /// </summary>
        public bool isAjaxLink { get; set; }

        public MobilePagerModel()
        {
            // PageIndex starts at 0, so the first page is index 0. With the default size of 10,
            // page 2 covers records 20 to 29.
            PageIndex = 0;
            PageSize = 10;
            TotalCount = 0;

            // The URLs start empty rather than null, so views can write them out without a null
            // check.
            PreviousURL = "";
            NextURL = "";

            // Links are treated as ajax links unless a caller turns this off.
            isAjaxLink = true;
        }
    }
}
