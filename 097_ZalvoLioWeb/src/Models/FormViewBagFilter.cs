using ZalvoLio.Model;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 用于在FormGenerateHelper传递ViewBag的过滤条件
    /// </summary>
    public class FormViewBagFilter
    {
        /// <summary>
        /// 使用的样式类型
        /// </summary>
        public string StyleName { get; set; }
        /// <summary>
        /// 业务对象类型
        /// </summary>
        public string objecttypeid { get; set; }
        /// <summary>
        /// 字段类型
        /// </summary>
        public FormFieldType fieldtype { get; set; }
        /// <summary>
        /// 字段数据类型
        /// </summary>
        public FormDataType? datatype { get; set; }
        /// <summary>
        /// 分摊模板ID
        /// </summary>
        public int? cotemplateid { get; set; }
        /// <summary>
        /// 表单设计ID
        /// </summary>
        public int? formid { get; set; }
        /// <summary>
        /// 任务ID
        /// </summary>
        public int? requestid { get; set; }
        /// <summary>
        /// 申请记录的目标日期
        /// </summary>
        public DateTime? targetDate { get; set; }
        /// <summary>
        /// 分摊对象类型
        /// </summary>
        public ZalvoLio.Model.CrmBizObjectType? coobjecttype { get; set; }
        /// <summary>
        /// 分摊多对象类型
        /// </summary>
        public string coobjecttypeid { get; set; }
        /// <summary>
        /// 是否！用于CO表单
        /// </summary>
        public bool isCoForm { get; set; }
        /// <summary>
        /// 相关记录ID
        /// </summary>
        public int valueid { get; set; }
        /// <summary>
        /// Held as a string, so an absent style arrives as null rather than as a default value.
        /// </summary>
        public string styleid { get; set; }
        /// <summary>
        /// Starts false, so a filter reads as a first render unless a caller sets it.
        /// </summary>
        public bool isreload { get; set; }
        /// <summary>
        /// 是否可以编辑详细表中的数据
        /// </summary>
        public int canEditDetailData { get; set; }
        /// <summary>
        /// 调度单的模板方案ID
        /// </summary>
        public int? schemeID { get; set; }
        /// <summary>
        /// 调度任务类别
        /// </summary>
        public TaskType? taskType { get; set; }
        /// <summary>
        /// Starts false and is never set inside this class.
        /// </summary>
        public bool isCheck { get; set; }
        /// <summary>
        /// 是否可以添加详细表数据
        /// </summary>
        public bool canAddDetailData { get; set; }
        /// <summary>
        /// 是否可以移除详细表数据
        /// </summary>
        public bool canRemoveDetailData { get; set; }
        /// <summary>
        /// 工作流节点Id
        /// </summary>
        public int? nodeid { get; set; }
        /// <summary>
        /// 样式用于CheckSignFrame中
        /// </summary>
        public string style { get; set; }
        /// <summary>
        /// 来电号码
        /// </summary>
        public string incomingTel { get; set; }
        /// <summary>
        /// true:个人客户;false:组织客户
        /// </summary>
        public bool? personCustomer { get; set; }
        
        /// <summary>
        /// 是否新建，供销售任务调用
        /// </summary>
        public bool? isNew { get; set; }
        /// <summary>
        /// 任务级别
        /// </summary>
        public List<SaleTaskLevelInfo> SaleTaskLevelList { get; set; }

        /// <summary>
        /// Defaults are set here so that a bare new FormViewBagFilter() describes an editable form
        /// with no record behind it.
        /// </summary>
        public FormViewBagFilter()
        {
            // Not a CO form by default, so callers building a plain form need not touch the CO
            // fields.
            this.isCoForm = false;
            // A default CO template of 1 is set even when isCoForm is false, so this value alone
            // does not show CO mode.
            this.cotemplateid = 1;
            // A valueid of 0 means no related record is loaded yet.
            this.valueid = 0;
            this.isreload = false;
            // This is an int rather than a bool, and 1 is the default that allows detail rows to
            // be edited.
            this.canEditDetailData = 1;
            this.isCheck = false;
            // Adding and removing detail rows both start allowed; a read-only view has to clear
            // them explicitly.
            this.canAddDetailData = true;
            this.canRemoveDetailData = true;
            // isNew is nullable yet starts false, so null only appears if a caller assigns it.
            this.isNew = false;
            // The list starts empty rather than null, so callers can enumerate or add to it
            // without a null check.
            this.SaleTaskLevelList = new List<SaleTaskLevelInfo>();
        }

    }
}
