/*
 * Holds one schedule type with ID, name and description, loaded from a DataRow or set directly.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 行程类型
    /// </summary>
    public class ScheduleStyleInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 行程类型名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 行程描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Parameterless form for code that fills the properties itself.
        /// </summary>
        public ScheduleStyleInfo()
        { }

        /// <summary>
        /// 带参数
        /// </summary>
        /// <param name="row"></param>
        public ScheduleStyleInfo(DataRow row)
        {
            // A null row leaves all three properties null; otherwise each is copied from the
            // column of the same name with no trimming.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.Name = reader.ReadString("Name");
                this.Description = reader.ReadString("Description");
            }
        }
    }
}
