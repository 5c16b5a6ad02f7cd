namespace ZalvoLio.Model
{
    using System;
    using System.Data;
    using ZalvoLio.Common.DataReader;

    /// <summary>
    /// 版块访问记录实体
    /// </summary>
    [Serializable]
    public class FavoriteInfo
    {
        /// <summary>
        /// ID:主键
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 业务模块
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// 访问的对象表ID
        /// </summary>
        public string ObjectTypeID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FavoriteName { get; set; }

        /// <summary>
        /// 创建人表的ID
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 所属人ID
        /// </summary>
        public string BelongID { get; set; }

        /// <summary>
        /// 初始化 FavoriteInfo 的新实例
        /// </summary>
        public FavoriteInfo() { }

        /// <summary>
        /// 初始化 FavoriteInfo 的新实例
        /// </summary>
        /// <param name="row">数据行</param>
        public FavoriteInfo(DataRow row)
        {
            // Column names differ from the property names: FavoriteName is read from "Name" and
            // ObjectType from "Object".
            if (row != null)
            {
                var sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.CreatorTypeID = sqlReader.ReadString("CreatorTypeID");
                this.FavoriteName = sqlReader.ReadString("Name");
                // ID is nullable, so a null key column gives a null ID instead of throwing.
                this.ID = sqlReader.ReadInt("ID");
                this.ObjectType = sqlReader.ReadString("Object");
                this.ObjectTypeID = sqlReader.ReadString("ObjectTypeID");
                this.SerialNumber = sqlReader.ReadString("SerialNumber");
                this.BelongID = sqlReader.ReadString("BelongID");
            }
        }
    }
}
