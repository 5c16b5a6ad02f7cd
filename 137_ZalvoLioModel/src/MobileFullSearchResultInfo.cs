using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 移动端全文检索结果项
    /// </summary>
    [Serializable]
    public class MobileFullSearchResultInfo
    {
        public MobileFullSearchResultInfo()
        {
        }

        /// <summary>
        /// Builds the item from an index row; canSee tells whether the current user may open the
        /// record, canEdit whether the user may manage it (the item is listed either way).
        /// </summary>
        public MobileFullSearchResultInfo(DataRow dr, bool canSee, bool canEdit)
        {
            this.CanSee = canSee;
            this.CanEdit = canEdit;
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CobjectType = reader.ReadString("CobjectType");
                this.CobjectId = reader.ReadString("CobjectId");
                this.Content = reader.ReadString("IndexContent");
                this.CreatorTypeID = reader.ReadString("CreatorTypeId");
            }
        }

        /// <summary>
        /// 对象类型（数据库名称）
        /// </summary>
        public string CobjectType { get; set; }

        /// <summary>
        /// 对象编号
        /// </summary>
        public string CobjectId { get; set; }

        /// <summary>
        /// 索引内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 创建人编号
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 创建人头像地址
        /// </summary>
        public string CreatorHeadPicture { get; set; }

        /// <summary>
        /// 当前用户是否允许访问该搜索项
        /// </summary>
        public bool CanSee { get; set; }

        /// <summary>
        /// 当前用户是否允许管理该搜索项
        /// </summary>
        public bool CanEdit { get; set; }
    }
}
