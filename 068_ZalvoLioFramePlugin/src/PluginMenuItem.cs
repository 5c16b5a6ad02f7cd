using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.Plugin
{
    /// <summary>
    ///菜单子项
    /// </summary>
    public class PluginMenuItem
    {
        /// <summary>
        /// 菜单项标题
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// 菜单action
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// 子菜单项
        /// </summary>
        public List<PluginMenuItem> SubMenu { get; set; }

        /// <summary>
        /// 菜单样式
        /// </summary>
        public MenuShape Shape { get; set; }

        /// <summary>
        /// Defaults to None, so an item that never sets a parent is placed as a top-level menu.
        /// </summary>
        private MenuTopObject _MenuTopParent = MenuTopObject.None;
        /// <summary>
        /// 菜单所属的父级菜单
        /// </summary>
        public MenuTopObject MenuTopParent
        {
            // Returns the stored position; no check is made that the value is a defined
            // MenuTopObject member.
            get { return _MenuTopParent; }
            // Any value is accepted, including numbers outside the enum, since C# enums are not
            // range-checked on assignment.
            set { _MenuTopParent = value; }
        }

        /// <summary>
        /// Starts at -1, which sorts ahead of any non-negative offset because lower values come
        /// first.
        /// </summary>
        private int _offset = -1;
        /// <summary>
        /// 菜单排序，值越小，排序越靠前
        /// </summary>
        public int Offset
        {
            // An unset item reports -1, so two unset items tie and their relative order depends on
            // how the caller sorts.
            get { return _offset; }
            // Negative and duplicate values are stored as given; no uniqueness or range rule is
            // enforced here.
            set { _offset = value; }
        }
        /// <summary>
        /// Defaults to false, so an item counts as a CRM action only when a module sets it
        /// explicitly.
        /// </summary>
        private bool _crmaction = false;
        /// <summary>
        /// 是否CRM方法
        /// </summary>
        public bool CRMAction
        {
            get { return _crmaction; }
            set { _crmaction = value; }
        }
    }

    /// <summary>
    /// 菜单位置
    /// </summary>
    public enum MenuTopObject
    {
        /// <summary>
        /// 顶级菜单
        /// </summary>
        None,
        /// <summary>
        /// 企业平台
        /// </summary>
        CompanyPlatform,
        /// <summary>
        /// 任务与活动管理
        /// </summary>
        TaskActionManager,
        /// <summary>
        /// 售后与服务
        /// </summary>
        ServiceManager,
        /// <summary>
        /// 市场与活动
        /// </summary>
        ActivityManager,
        /// <summary>
        /// 财务管理
        /// </summary>
        FeeManager,
        /// <summary>
        /// 产品与价格管理
        /// </summary>
        ProPriceManager,
        /// <summary>
        /// 合同管理
        /// </summary>
        ContractManager,
        /// <summary>
        /// 工作流管理
        /// </summary>
        FlowWorkManager,
        /// <summary>
        /// 办公自动化
        /// </summary>
        OAManager,
        /// <summary>
        /// 外部联系人管理
        /// </summary>
        InterunitLinkmanManager,
        /// <summary>
        /// 销售任务管理
        /// </summary>
        SalesTaskManager,
        /// <summary>
        /// 流程管理
        /// </summary>
        FlowManager,
        /// <summary>
        /// 系统设置
        /// </summary>
        Setting,
        MainMenu,
    }

    /// <summary>
    /// 菜单样式
    /// </summary>
    public enum MenuShape
    {
        /// <summary>
        /// 顶级下拉菜单
        /// </summary>
        TopDropMenu,
        /// <summary>
        /// 状态栏按钮
        /// </summary>
        StatusBarButton,
        /// <summary>
        /// 纯文字菜单项
        /// </summary>
        Item
    }


}
