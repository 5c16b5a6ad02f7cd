/*
 * Holds one KPI item of an assessment form, created either empty or from a DataRow through a field
 * reader from the common data library. The DataRow constructor copies each column into a property
 * by name, and a few column names differ from their property names. Type is not stored: it is
 * derived from the raw SourceType integer on every read, so a caller changes Type by setting
 * SourceType.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 绩效考核表赋值更新、查询的项目实体
    /// 除了存储单项实体的属性外，
    /// 还包含区分指标孩子时间计数，主键计数
    /// </summary>
    [Serializable]
    public class TaskAssessKPIItemInfo
    {
        /// <summary>
        /// 记录自增主键
        /// </summary>
        public System.Nullable<Int32> ID { get; set; }

        /// <summary>
        /// 表格内部各指标的主键标识
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 父指标主键，没有父指标时为null
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 子指标记数，对于有子指标的指标，记录其还有多少未设置数据的子指标
        /// </summary>
        public System.Nullable<Int32> SonNumber { get; set; }

        /// <summary>
        /// 子指标计数（除非所有子指标是叶子节点，否则个数可能 大于数据库记录个数）
        /// </summary>
        public System.Nullable<Int32> SonCounter { get; set; }

        /// <summary>
        /// 指标类型（时间类型）
        /// </summary>
        public ZalvoLio.Model.TaskAssessType? Type
        {
            get
            {
                // SourceType is cast to the enum when it has a value, and Day is used when it is
                // null, so Type never returns null even though its type is nullable.
                return SourceType.HasValue ? new Nullable<ZalvoLio.Model.TaskAssessType >((ZalvoLio.Model.TaskAssessType)(SourceType.Value)) : new Nullable<ZalvoLio.Model.TaskAssessType >(ZalvoLio.Model.TaskAssessType.Day);
            }
        }

        /// <summary>
        /// 指标时间类型
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 指标内容
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The DataRow constructor fills this from the KpiOpinion column, not from a column named
        /// Description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 指标占用的百分比
        /// </summary>
        public System.Nullable<float> Percentage { get; set; }

        /// <summary>
        /// 时间类型取数方式（原来的文件模版可以为其他标的子指标）
        /// 注意使用时需要转换为 绩效考核表的时间类型
        /// </summary>
        public int? SourceType { get; set; }



        public string ScoreManName { get; set; }
        /// <summary>
        /// 考核人
        /// </summary>
        public string ScoreMan { get; set; }

        public string DutyName { get; set; }

        /// <summary>
        /// 被考核人
        /// </summary>
        public string Duty {get;set;}

        /// <summary>
        /// This is a plain int, unlike the nullable counters, so the DataRow constructor stores -1
        /// when the HaveScoreRight column holds no value; code reading it must treat -1 as that
        /// case.
        /// </summary>
        public int HaveScoreRight { get; set; }

        /// <summary>
        /// 真实考核人是否可以查看上一级
        /// </summary>
        public Nullable<bool> AllowSuperior { get; set; }

        /// <summary>
        /// 真实考核人是否可以查看下一级
        /// </summary>
        public Nullable<bool> AllowPrincipal { get; set; }

        /// <summary>
        /// 每个指标的得分
        /// </summary>
        public Nullable<double> Score { get; set; }

        /// <summary>
        /// 建构默认对象
        /// </summary>
        public TaskAssessKPIItemInfo() { }

        /// <summary>
        /// 从DataRow创建
        /// </summary>
        /// <param name="row"></param>
        public TaskAssessKPIItemInfo(DataRow row)
        {
            // With a null row every property keeps its default, exactly as with the parameterless
            // constructor.
            if (row != null)
            {
                // Each read below looks up its value by column name in this row.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                AllowSuperior = reader.ReadBool("AllowSuperior");
                AllowPrincipal = reader.ReadBool("AllowPrincipal");
                ID = reader.ReadInt("ID");
                Score = reader.ReadDouble("Score");
                TypeID = reader.ReadString("TypeID");
                ParentID = reader.ReadString("ParentID");
                SonNumber = reader.ReadInt("SonNumber");
                SonCounter = reader.ReadInt("SonCounter");
                Name = reader.ReadString("Name");
                Description = reader.ReadString("KpiOpinion");
                // Percentage is read from the column named Pre.
                Percentage = reader.ReadFloat("Pre");
                // Only the raw number is kept here; a null stored here makes Type report Day.
                SourceType = reader.ReadInt("SourceType");
                ScoreMan = reader.ReadString("ScoreMan");
                ScoreManName = reader.ReadString("ScoreManName");
                Duty = reader.ReadString("Duty");
                DutyName = reader.ReadString("DutyName");
                // ReadInt is called twice on the same column, first to test for a value and then
                // to take it.
                HaveScoreRight = reader.ReadInt("HaveScoreRight").HasValue ? reader.ReadInt("HaveScoreRight").Value : -1;
            }
        }

    }
}
