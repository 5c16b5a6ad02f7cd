using System.Collections.Generic;

namespace ZalvoLio.Tool.Upgrade
{
    //可配置多个升级任务，比如CRM和顾问平台
    public class CRMJobItem
    {
        /// <summary>
        /// 任务名称
        /// </summary>
        public string JobName { get;set;}
        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string ConfigFile { get; set;}
    }

    /// <summary>
    /// 任务列表
    /// </summary>
    public class CRMJobList
    {
        /// <summary>
        /// This stays null when the XML has no Job elements. ResolveJobXml treats that the same as
        /// an empty list.
        /// </summary>
        public List<CRMJobItem> Job { get;set; }
    }
}
