/*
 * Four string settings for importing customer products: worksheet, department, creator and source
 * file path. Each one is null until it is set.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（ImportInterunitProductSettingInfo）：客户产品数据导入设置
    /// </summary>
    [Serializable]
    public class ImportInterunitProductSettingInfo
    {
        /// <summary>
        /// 导入的工作表
        /// </summary>
        public string BasicClass { get; set; }

        public string BelongToDepartment { get; set; }

        public string Creator { get; set; }

        public string XlsFilePath { get; set; }
    }
}
