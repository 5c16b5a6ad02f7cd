/*
 * Export settings object derived from ConfigBaseInfo. Its one option, InterunitOutPut1, is a plain
 * auto-property that never calls UpdateConfigDicts, and the class declares no config keys.
 */
using System;
using System.Collections.Concurrent;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户数据导出选项
    /// </summary>
    [Serializable]
    public class CustomerDataExportOption : ConfigBaseInfo
    {
        /// <summary>
        /// 导出选项
        /// </summary>
        public string InterunitOutPut1 { get; set; }


        /// <summary>
        /// 获得配置参数名称列表
        /// </summary>
        /// <returns></returns>
        public override string[] GetParameterNames()
        {
            // Returns an empty array, so this class reports no parameter names.
            return new string[] { };
        }
    }
}
