/*
 * Describes one forum column and can build itself from a DataRow. The row constructor reads the
 * main column fields through a field reader from DbFieldReaderFactory. It then calls
 * ReadMobileFields for extra fields that not every query returns. Nullable properties keep the
 * null the reader gives, while the non-nullable bools turn it into false. ExcutorList and
 * ReceiverList are never read from the row and stay null until a caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（BbsCategoryInfo）
    /// </summary>
    [Serializable]
    public class BbsCategoryInfo
    {
        /// <summary>
        /// Leaves every property at its default: null for references and nullable values, false for
        /// the plain bools.
        /// </summary>
        public BbsCategoryInfo()
        {
        }

        public BbsCategoryInfo(DataRow dr)
        {
            // A null row gives the same state as the parameterless constructor.
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.ChannelID = reader.ReadInt("ChannelID");
                this.ColumnMaster = reader.ReadString("ColumnMaster");
                this.ColumnStyleID = reader.ReadInt("ColumnStyleID");
                this.Description = reader.ReadString("Description");
                this.FontColor = reader.ReadString("FontColor");
                this.FormId = reader.ReadInt("FormId");
                this.ImageFileName = reader.ReadString("ImageFileName");
                // For these non-nullable bools, a null from ReadBool becomes false, so false and
                // absent cannot be told apart.
                this.IsAutoAddNews = reader.ReadBool("IsAutoAddNews") ?? false;
                this.IsAutoOrder = reader.ReadBool("IsAutoOrder") ?? false;
                this.IsAutoReplayNews = reader.ReadBool("IsAutoReplayNews") ?? false;
                // These flags are read as nullable ints, not bools, so the property holds whatever
                // number the column has, or null.
                this.IsCascade = reader.ReadInt("IsCascade");
                this.IsDisableEdit = reader.ReadInt("IsDisableEdit");
                this.IsExpand = reader.ReadInt("IsExpand");
                // IsMove alone among the bool flags stays nullable, which keeps a null apart from
                // false.
                this.IsMove = reader.ReadBool("IsMove");
                this.IsNewArticle = reader.ReadInt("IsNewArticle");
                this.IsNoCopy = reader.ReadInt("IsNoCopy");
                this.Name = reader.ReadString("Name");
                this.OptionFinish = reader.ReadBool("OptionFinish") ?? false;
                this.ParentTypeID = reader.ReadString("ParentTypeID");
                this.TypeID = reader.ReadString("TypeID");
                this.isIntegral = reader.ReadBool("isIntegral") ?? false;
                this.IsEssenceColumn = reader.ReadBool("IsEssenceColumn") ?? false;
                this.NeedAudit = reader.ReadBool("NeedAudit") ?? false;
                this.ReplyFormId = reader.ReadInt("ReplyFormId");
                // Runs last, on the same reader, and fills ID, ParentName and the other
                // mobile-list fields.
                this.ReadMobileFields(reader);
            }
        }

        public int? ChannelID { get; set; }

        public string ColumnMaster { get; set; }

        public int? ColumnStyleID { get; set; }

        public string Description { get; set; }

        public string FontColor { get; set; }

        public int? FormId { get; set; }

        public string ImageFileName { get; set; }

        public bool IsAutoAddNews { get; set; }

        public bool IsAutoOrder { get; set; }

        public bool IsAutoReplayNews { get; set; }

        public int? IsCascade { get; set; }

        public int? IsDisableEdit { get; set; }

        public int? IsExpand { get; set; }

        public bool? IsMove { get; set; }

        public int? IsNewArticle { get; set; }

        public int? IsNoCopy { get; set; }

        public string Name { get; set; }

        public bool OptionFinish { get; set; }

        public string ParentTypeID { get; set; }

        public string TypeID { get; set; }

        public bool isIntegral { get; set; }

        /// <summary>
        /// 栏目执行人列表(人员或岗位)
        /// </summary>
        public System.Collections.Generic.List<BbsRangeInfo> ExcutorList { get; set; }

        /// <summary>
        /// 栏目接收人列表(人员或岗位)
        /// </summary>
        public System.Collections.Generic.List<BbsRangeInfo> ReceiverList { get; set; }

        /// <summary>
        /// 精华版栏目
        /// </summary>
        public bool IsEssenceColumn { get; set; }

        /// <summary>
        /// 栏目文章需要审核
        /// </summary>
        public bool NeedAudit { get; set; }

        /// <summary>
        /// 栏目回复表单
        /// </summary>
        public int? ReplyFormId { get; set; }

        /// <summary>
        /// 上级栏目名称
        /// </summary>
        public string ParentName { get; set; }

        /// <summary>
        /// 读取移动端栏目信息所用的字段（查询未带的列为空）
        /// </summary>
        private void ReadMobileFields(ISqlDbFieldReader reader)
        {
            this.ID = reader.ReadInt("ID");
            this.ColumnMasterName = reader.ReadString("ColumnMasterName");
            this.ParentName = reader.ReadString("ParentName");
            // IsSystem is the only non-nullable value in this method, so a null read here becomes
            // false.
            this.IsSystem = reader.ReadBool("IsSystem") ?? false;
            // Right is kept as the raw string from the row and is not split into separate bits
            // here.
            this.Right = reader.ReadString("Right");
            this.SonCounter = reader.ReadInt("SonCounter");
            this.SonNumber = reader.ReadInt("SonNumber");
            this.SortOrder = reader.ReadInt("SortOrder");
            this.SortTypeID = reader.ReadString("SortTypeID");
        }

        /// <summary>
        /// Filled only by ReadMobileFields. It is the row's integer ID column, separate from the
        /// TypeID string.
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 栏目主管名称
        /// </summary>
        public string ColumnMasterName { get; set; }

        public bool IsSystem { get; set; }

        /// <summary>
        /// 当前用户在栏目上的权限位串
        /// </summary>
        public string Right { get; set; }

        /// <summary>
        /// SonCounter and SonNumber are each read straight from their own columns, and no code here
        /// links one to the other.
        /// </summary>
        public int? SonCounter { get; set; }

        public int? SonNumber { get; set; }

        public int? SortOrder { get; set; }

        public string SortTypeID { get; set; }
    }
}
