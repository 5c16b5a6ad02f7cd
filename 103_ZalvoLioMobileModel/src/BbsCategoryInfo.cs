using ZalvoLio.Mobile.Model.Domain;
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 栏目信息类。
    /// </summary>
    [DataContract()]
    [Table("CRM_BbsColumn")]
    public class BbsCategoryInfo : AnnexBase
    {
        /// <summary>
        /// 获取或设置标识。
        /// </summary>
        [DataMember()]
        [Field("Id", DataType.String, true, true, true)]
        public  string Id { get; set; }

        /// <summary>
        /// 获取或设置栏目编号。
        /// </summary>
        [DataMember()]
        [Field("TypeId", DataType.String, false, false)]
        public string TypeID { get; set; }

        /// <summary>
        /// 获取或设置父栏目编号。
        /// </summary>
        [DataMember()]
        [Field("ParentTypeID", DataType.String, false, false)]
        public string ParentTypeID { get; set; }

        /// <summary>
        /// 获取或设置父栏目名称。
        /// </summary>
        [DataMember()]
        [Field("ParentName", DataType.String, false, false)]
        public string ParentName { get; set; }

        /// <summary>
        /// 获取或设置排序编号。
        /// </summary>
        [DataMember()]
        [Field("SortTypeID", DataType.String, false, false)]
        public string SortTypeID { get; set; }

        /// <summary>
        /// 获取或设置子栏目数量。
        /// </summary>
        [DataMember()]
        [Field("SonNumber", DataType.Int32, false, false)]
        public int SonNumber { get; set; }

        /// <summary>
        /// 获取或设置子栏目计数。
        /// </summary>
        [DataMember()]
        [Field("SonCounter", DataType.Int32, false, false)]
        public Nullable<int> SonCounter { get; set; }

        /// <summary>
        /// 获取或设置排序序号。
        /// </summary>
        [DataMember()]
        [Field("SortOrder", DataType.Int32, false, false)]
        public Nullable<int> SortOrder { get; set; }

        /// <summary>
        /// 获取或设置栏目名称。
        /// </summary>
        [DataMember()]
        [Field("Name", DataType.String, false, false)]
        public string Name { get; set; }

        /// <summary>
        /// 获取或设置描述。
        /// </summary>
        [DataMember()]
        [Field("Description", DataType.String, false, false)]
        public string Description { get; set; }

        /// <summary>
        /// 获取或设置字体颜色。
        /// </summary>
        [DataMember()]
        [Field("FontColor", DataType.String, false, false)]
        public string FontColor { get; set; }

        /// <summary>
        /// 获取或设置图片路径。
        /// </summary>
        [DataMember()]
        [Field("ImgFileName", DataType.String, false, false)]
        public string ImageFileName { get; set; }

        /// <summary>
        /// 获取或设置是否是系统栏目。
        /// </summary>
        [DataMember()]
        [Field("IsSystem", DataType.Boolean, false, false)]
        public bool IsSystem{ get; set; }

        /// <summary>
        /// 获取或设置是否自动加精。
        /// </summary>
        [DataMember()]
        [Field("IsNewArticle", DataType.Boolean, false, false)]
        public bool IsNewArticle { get; set; }

        /// <summary>
        /// 获取或设置栏目主持人。
        /// </summary>
        [DataMember()]
        [Field("ColumnMaster", DataType.String, false, false)]
        public string ColumnMaster { get; set; }

        /// <summary>
        /// 获取或设置栏目主持人名称。
        /// </summary>
        [DataMember()]
        [Field("ColumnMasterName", DataType.String, false, false)]
        public string ColumnMasterName { get; set; }

        /// <summary>
        /// 获取或设置是否展开栏目。
        /// </summary>
        [DataMember()]
        [Field("IsExpand", DataType.Int32, false, false)]
        public Nullable<int> IsExpand { get; set; }

        /// <summary>
        /// 获取或设置栏目样式编号。
        /// </summary>
        [DataMember()]
        [Field("ColumnStyleID", DataType.Int32, false, false)]
        public Nullable<int> ColumnStyleID { get; set; }

        /// <summary>
        /// 获取或设置是否级联发帖。
        /// </summary>
        [DataMember()]
        [Field("IsCascade", DataType.Boolean, false, false)]
        public bool IsCascade { get; set; }

        /// <summary>
        /// 获取或设置是否禁止编辑。
        /// </summary>
        [DataMember()]
        [Field("IsDisableEdit", DataType.Boolean, false, false)]
        public bool IsDisableEdit { get; set; }

        /// <summary>
        /// 获取或设置是否禁止复制。
        /// </summary>
        [DataMember()]
        [Field("IsNoCopy", DataType.Boolean, false, false)]
        public bool IsNoCopy { get; set; }

        /// <summary>
        /// 获取或设置频道编号。
        /// </summary>
        [DataMember()]
        [Field("ChannelID", DataType.Int32, false, false)]
        public Nullable<int> ChannelID { get; set; }

        /// <summary>
        /// 获取或设置是否允许用户修改此栏目下帖子的顺序。
        /// </summary>
        [DataMember()]
        [Field("IsAutoOrder", DataType.Boolean, false, false)]
        public bool IsAutoOrder{ get; set; }

        /// <summary>
        /// 获取或设置是否允许用户新加帖子。
        /// </summary>
        [DataMember()]
        [Field("IsAutoAddNews", DataType.Boolean, false, false)]
        public bool IsAutoAddNews{ get; set; }

        /// <summary>
        /// 获取或设置是否允许用户回复帖子。
        /// </summary>
        [DataMember()]
        [Field("IsAutoReplayNews", DataType.Boolean, false, false)]
        public bool IsAutoReplayNews{ get; set; }

        /// <summary>
        /// 获取或设置表单编号。
        /// </summary>
        [DataMember()]
        [Field("FormId", DataType.String, false, false)]
        public Nullable<int> FormId { get;  set; }

        /// <summary>
        /// 获取或设置用户自定义帖子结束日期。
        /// </summary>
        [DataMember()]
        [Field("OptionFinish", DataType.Int32, false, false)]
        public Nullable<int> OptionFinish { get; set; }
        
        /// <summary>
        /// 获取或设置该栏目上是否允许用户为添加的新帖子签到签退。
        /// </summary>
        [DataMember()]
        [Field("isIntegral", DataType.Int32, false, false)]
        public Nullable<int> isIntegral { get; set; }

        /// <summary>
        /// 获取或设置权限集。
        /// </summary>
        [DataMember()]
        [Field("Right", DataType.String, false, false)]
        public string Right { get; set; }

        /// <summary>
        /// 获取或设置是否是精华栏目。
        /// </summary>
        [DataMember()]
        [Field("IsEssenceColumn", DataType.Boolean, false, false)]
        public bool IsEssenceColumn { get; set; }

        /// <summary>
        /// 是否需要审批
        /// </summary>
        [DataMember()]
        [Field("NeedAudit", DataType.Boolean, false, false)]
        public bool NeedAudit { get; set; }

        /// <summary>
        /// 是否能在当前栏目下新增 eg.新增话题  新增感觉
        /// </summary>
        [DataMember()]
        [Field("HasAdd", DataType.Boolean, false, false)]
        public bool HasAdd { get; set; }

        /// <summary>
        /// 是否能够点击
        /// </summary>
        [DataMember()]
        [Field("EnableClick", DataType.Boolean, false, false)]
        public bool EnableClick { get; set; }

    }
}
