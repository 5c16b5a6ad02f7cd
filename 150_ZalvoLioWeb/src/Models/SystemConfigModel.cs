using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 系统参数设置
    /// </summary>
    [Serializable]
    public class SystemConfigModel
    {
        /// <summary>
        /// 公司名
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceName = "CORPNAME_NOT_EMPTY", ErrorMessageResourceType = typeof(SystemManage))]
        public string CorpName { get; set; }

        /// <summary>
        /// 公司地址
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPADDRESS_OVER_LENGTH", ErrorMessageResourceType = typeof(SystemManage))]
        public string CorpAddress { get; set; }

        /// <summary>
        /// 公司电话
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPPHONE_OVER_LENGTH", ErrorMessageResourceType = typeof(SystemManage))]
        public string CorpPhone { get; set; }

        /// <summary>
        /// 公司传真
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPFAX_OVER_LENGTH", ErrorMessageResourceType = typeof(SystemManage))]
        public string CorpFax { get; set; }

        /// <summary>
        /// 公司网站
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPWEBSITEHOME_OVER_LENGTH", ErrorMessageResourceType = typeof(SystemManage))]
        public string CorpWebSiteHome { get; set; }

        /// <summary>
        /// 邮政编码
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "POST_OVER_LENGTH", ErrorMessageResourceType = typeof(SystemManage))]
        public string Post { get; set; }

        /// <summary>
        /// 产品类别
        /// </summary>
        public GraspProductType GraspProductType { get; set; }

        /// <summary>
        /// 是否关联进销存
        /// </summary>
        public bool IsLinkJXC { get; set; }

        /// <summary>
        /// 关联进销存地址
        /// </summary>
        public string LinkJXC { get; set; }

        /// <summary>
        /// 系统管理员只能在固定IP登录
        /// </summary>
        public bool AdminAccountIpBind { get; set; }

        /// <summary>
        /// 系统管理员固定IP登录地址
        /// </summary>
        public string AdminAccountIPBindAddress { get; set; }

        /// <summary>
        /// CRM系统到期提示
        /// </summary>
        public bool EnabledCountdown { get; set; }

        /// <summary>
        /// CRM系统到期标题
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "COUNTDOWNTITLE_OVER_LENGTH", ErrorMessageResourceType = typeof(SystemManage))]
        public string CountdownTitle { get; set; }

        /// <summary>
        /// CRM系统到期时间
        /// </summary>
        public DateTime? CountdownTime { get; set; }

        /// <summary>
        /// 启用IP段设置
        /// </summary>
        public bool LimitLoginIP { get; set; }

        /// <summary>
        /// 企业全文搜索
        /// </summary>
        public bool FullIndexEnable { get; set; }

        /// <summary>
        /// 全文搜索是否优先
        /// </summary>
        public bool IsFirstEnable { get; set; }

        /// <summary>
        /// 一页显示商品行数
        /// </summary>
        public int? CommodityRows { get; set; }

        /// <summary>
        /// 允许批量导出的最大页数
        /// </summary>
        public int? AllowExportMaxPageCount { get; set; }
    }
}
