namespace ZalvoLio.Model
{
    using System.Data;
    using ZalvoLio.Common.DataReader;

    /// <summary>
    /// 工作日报自定义列信息
    /// </summary>
    public class ScheduleColumnInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 英文名
        /// </summary>
        public string ENName { get; set; }
        /// <summary>
        /// 中文名
        /// </summary>
        public string CNname { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int? OrderSort { get; set; }

        /// <summary>
        /// 初始化 ScheduleColumnInfo 的新实例
        /// </summary>
        public ScheduleColumnInfo() { }

        /// <summary>
        /// 初始化 ScheduleColumnInfo 的新实例
        /// </summary>
        /// <param name="row">数据行</param>
        public ScheduleColumnInfo(DataRow row)
        {
            // A null row leaves IsShow false and the nullable fields null.
            if (row != null)
            {
                var sqlReader = DbFieldReaderFactory.CreateReader(row);
                // ID and OrderSort stay nullable, so a row without a sort value gives a null
                // OrderSort rather than zero.
                ID = sqlReader.ReadInt("ID");
                ENName = sqlReader.ReadString("ENName");
                CNname = sqlReader.ReadString("CNname");
                // Casting to bool throws when IsShow is null in the row, so every stored column
                // setting must have a value.
                IsShow = (bool)sqlReader.ReadBool("IsShow");
                OrderSort = sqlReader.ReadInt("OrderSort");
            }
        }
    }
}
