using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 树范围实体
    /// </summary>
    [Serializable]
    public class TreeRangeInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 范围类型
        /// </summary>
        public UserRangeType RangeType { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public TreeRangeInfo() { }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        /// <param name="row">
        /// 用户/角色/部门记录
        /// </param>
        public TreeRangeInfo(DataRow row)
        {
            // With a null row nothing is read and every property keeps its default.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = reader.ReadString("TypeID");
                this.Name = reader.ReadString("Name");
                // RangeType uses .Value, so a null RangeType throws; unknown numbers become
                // undefined UserRangeType values.
                this.RangeType = (UserRangeType)reader.ReadInt("RangeType").Value;
            }
        }
    }
}
