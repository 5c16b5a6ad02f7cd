using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// The company name is required and empty strings are rejected. Each address and contact field
    /// is limited to 100 characters, with messages from the UILang.SystemManage resources.
    /// AllowExportMaxPageCount is a relative value: at about 0.25 MB per exported record, 1024 MB
    /// of memory gives about 4096 records, and with 20 records per page that is about 204 pages
    /// that can be joined in one export. RTXThirdPartyPort is a short, so it can hold at most
    /// 32767, while the other ports are int. LinkJXC, AdminAccountIPBindAddress and
    /// RTXServerAddress are not validated here, so their switches (IsLinkJXC, AdminAccountIpBind,
    /// EnabledRTX) can be true while these values are empty.
    /// </summary>
    [Serializable]
    public class SystemConfigModel
    {
        /// <summary>
        /// 单位名称
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceName = "CORPNAME_NOT_EMPTY", ErrorMessageResourceType = typeof(UILang.SystemManage))]
        public string CorpName { get; set; }

        /// <summary>
        /// 单位地址
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPADDRESS_OVER_LENGTH", ErrorMessageResourceType = typeof(UILang.SystemManage))]
        public string CorpAddress { get; set; }

        /// <summary>
        /// 单位电话
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPPHONE_OVER_LENGTH", ErrorMessageResourceType = typeof(UILang.SystemManage))]
        public string CorpPhone { get; set; }

        /// <summary>
        /// 单位传真
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPFAX_OVER_LENGTH", ErrorMessageResourceType = typeof(UILang.SystemManage))]
        public string CorpFax { get; set; }

        /// <summary>
        ///corpWebSiteHome
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "CORPWEBSITEHOME_OVER_LENGTH", ErrorMessageResourceType = typeof(UILang.SystemManage))]
        public string CorpWebSiteHome { get; set; }

        /// <summary>
        ///邮编
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "POST_OVER_LENGTH", ErrorMessageResourceType = typeof(UILang.SystemManage))]
        public string Post { get; set; } 

        /// <summary>
        /// 版权
        /// </summary>
        public GraspProductType GraspProductType { get; set; }

        /// <summary>
        /// 是否关联企智进销存
        /// </summary>
        public bool IsLinkJXC { get; set; }

        /// <summary>
        /// 企智进销存访问地址
        /// </summary>
        public string LinkJXC { get; set; }

        /// <summary>
        /// 管理员账户绑定登录IP
        /// </summary>
        public bool AdminAccountIpBind { get; set; }

        /// <summary>
        /// 管理员账户绑定登录IP
        /// </summary>
        public string AdminAccountIPBindAddress { get; set; }

        /// <summary>
        /// 是否启用倒计时
        /// </summary>
        public bool EnabledCountdown { get; set; }

        /// <summary>
        /// 倒计时标题
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "COUNTDOWNTITLE_OVER_LENGTH", ErrorMessageResourceType = typeof(UILang.SystemManage))]
        public string CountdownTitle { get; set; }

        /// <summary>
        /// 倒计时时间
        /// </summary>
        public DateTime? CountdownTime { get; set; }
        /// <summary>
        /// 是否启用IP限制
        /// </summary>
        public bool LimitLoginIP { get; set; }

        /// <summary>
        /// 是否启用全文索引
        /// </summary>
        public bool FullIndexEnable { get; set; }

        /// <summary>
        /// 是否启用图片自动转换为
        /// </summary>
        public bool IsAutoConvertPic { get; set; }

        /// <summary>
        /// 商品列表显示结果数
        /// </summary>
        public int? CommodityRows { get; set; }

        /// <summary>
        /// 是否启用首次登录提示更改初始密码
        /// </summary>
        public bool IsFirstEnable { get; set; }
        /// <summary>
        /// 设置导出文件占用内存范围，这个是相对值（把一个记录导出来大约需要在内存中占据0.25M的空间），用总内存除以该值，
        /// 可以得到一个在该系统上每次导出的最大记录数，然后再除以设置的一页的记录数，就得到了在导出文件的时候可以拼接的最大页数
        /// </summary>
        public int? AllowExportMaxPageCount { get; set; }

        /// <summary>
        /// 是否显示校内通会话头像
        /// </summary>
        public bool ImShowHeadPic { get; set; }

        /// <summary>
        /// 是否已启用RTX
        /// </summary>
        public bool EnabledRTX { get; set; }

        /// <summary>
        /// 腾讯 RTX服务器程序 
        /// </summary>
        public string RTXServerAddress { get; set; }

        /// <summary>
        /// 腾讯 RTX服务器程序 端口
        /// </summary>
        public short? RTXThirdPartyPort { get; set; }

        /// <summary>
        /// SDK服务端口
        /// </summary>
        public int? RTXSDKServicePort { get; set; }

        /// <summary>
        /// 消息保留条数
        /// </summary>
        public int? MaxMessageKeepDate { get; set; }

        /// <summary>
        /// 消息接受类型（即时接受，停止接受，定时接受）
        /// </summary>
        public CrmMsgReceiveMethod MsgReceiveMethod { get; set; }

        
        /// <summary>
        /// 不可重复登录
        /// </summary>
        public bool RepeatLogin { get; set; }

        /// <summary>
        /// 即时通讯服务
        /// </summary>
        public bool EnableImServer { get; set; }

        /// <summary>
        /// 即时通讯服务地址
        /// </summary>
        public string ImSeverAddress { get; set; }

        /// <summary>
        /// 即时通讯服务手机客户端端口
        /// </summary>
        public int IMMobilePort { get; set; }

        /// <summary>
        /// 即时通讯服务PC客户端端口
        /// </summary>
        public int IMPcPort { get; set; }
        /// <summary>
        /// 是否启用企智身份认证
        /// </summary>
        public bool IsAuto { get; set; }
        
        /// <summary>
        /// 端口号
        /// </summary>
        public string AutoTime { get; set; }

        /// <summary>
        ///是否启用微信
        /// </summary>
        public bool EnabledWeiXin { get; set; }


        /// <summary>
        /// 是否启用自动升级
        /// </summary>
        public bool AutoUpGrade { get; set; }

        /// <summary>
        /// 提醒通知
        /// </summary>
        public string AutoUpGradeNotifier { get; set; }              
    }
}
