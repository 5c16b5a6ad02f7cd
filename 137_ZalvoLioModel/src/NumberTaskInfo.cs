/*
 * Holds one task record as flat, mostly nullable properties and fills them from a DataRow. The row
 * constructor wraps the row in a field reader from DbFieldReaderFactory. It copies each column
 * into the property of the same name through a typed Read call and stores the nullable result as
 * returned. CoTaskType alone is non-nullable, so its int is unwrapped before the enum cast. The
 * parameterless constructor leaves everything unset, for callers that assign the properties
 * themselves.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 数字化任务信息
    /// </summary>
    [Serializable]
    public class NumberTaskInfo
    {
        #region CMU_Task表字段属性
        /// <summary>
        /// 主键ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 科目对象
        /// </summary>
        public string CoObjectTypeID { get; set; }
        /// <summary>
        /// 科目
        /// </summary>
        public string InterunitTypeID { get; set; }
        /// <summary>
        /// 科目名称
        /// </summary>
        public string InterunitName { get; set; }
        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductTypeID { get; set; }
        /// <summary>
        /// 业务类型名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 底限
        /// </summary>
        public double? MinTask { get; set; }
        /// <summary>
        /// 定额
        /// </summary>
        public double? NormalTask { get; set; }
        /// <summary>
        /// 封顶
        /// </summary>
        public double? SpurtTask { get; set; }
        /// <summary>
        /// 项目累计回款金额
        /// </summary>
        public double? ProjectReturnedMoney { get; set; }
        /// <summary>
        /// 回款金额
        /// </summary>
        public double? CurrentReturnedMoney { get; set; }
        /// <summary>
        /// 项目内容
        /// </summary>
        public string ProjectContent { get; set; }
        /// <summary>
        /// 项目开始时间
        /// </summary>
        public DateTime? ProjectStartDate { get; set; }
        /// <summary>
        /// 项目结束时间
        /// </summary>
        public DateTime? ProjectEndDate { get; set; }
        /// <summary>
        /// 项目考核标准
        /// </summary>
        public string ProjectViewsSandard { get; set; }
        /// <summary>
        /// 项目考核结果
        /// </summary>
        public string ProjectViewsResult { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public TaskType CoTaskType { get; set; }

        /// <summary>
        /// 排产类别
        /// </summary>
        public string ScheduleTypeID { get; set; }
        /// <summary>
        /// 是否是业绩模板
        /// </summary>
        public bool? IsTemplete { get; set; }

        /// <summary>
        /// 上次项目累计金额
        /// </summary>
        public double? PreviousProjectMoney { get; set; }
        /// <summary>
        /// 上次项目回款金额
        /// </summary>
        public double? PreviousCurrentMoney { get; set; }
        /// <summary>
        /// 上次项目回款状态（单位：百分比）
        /// </summary>
        public double? PreviousCompleteRatio { get; set; }
        /// <summary>
        /// 本次项目回款状态（单位：百分比）
        /// </summary>
        public double? CurrentCompleteRatio { get; set; }

        /// <summary>
        /// 绩效按季度比例
        /// </summary>
        public double? Sub1NormalQ1 { get; set; }
        /// <summary>
        /// 绩效按季度比例
        /// </summary>
        public double? Sub1NormalQ2 { get; set; }
        /// <summary>
        /// 绩效按季度比例
        /// </summary>
        public double? Sub1NormalQ3 { get; set; }
        /// <summary>
        /// 绩效按季度比例
        /// </summary>
        public double? Sub1NormalQ4 { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalJan { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalFeb { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalMar { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalApr { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalMay { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalJun { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalJul { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalAug { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalSep { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalOct { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalNov { get; set; }
        /// <summary>
        /// 绩效按月比例
        /// </summary>
        public double? Sub1NormalDec { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalFirstMonth { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalSecondMonth { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalThirdMonth { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalFirstWeek { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalSecondWeek { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalThirdWeek { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalFourthWeek { get; set; }
        /// <summary>
        /// 绩效按周比例
        /// </summary>
        public double? Sub1NormalFifthWeek { get; set; }
        /// <summary>
        /// 绩效按旬比例
        /// </summary>
        public double? Sub1NormalBeginMonth { get; set; }
        /// <summary>
        /// 绩效按旬比例
        /// </summary>
        public double? Sub1NormalMiddleMonth { get; set; }
        /// <summary>
        /// 绩效按旬比例
        /// </summary>
        public double? Sub1NormalEndMonth { get; set; }
        /// <summary>
        /// 绩效按小区比例
        /// </summary>
        public double? Sub1NormalQ { get; set; }
        /// <summary>
        /// 绩效按小区比例
        /// </summary>
        public double? Sub1NormalQFirstMonth { get; set; }
        /// <summary>
        /// 绩效按小区比例
        /// </summary>
        public double? Sub1NormalQSecondMonth { get; set; }
        /// <summary>
        /// 绩效按小区比例
        /// </summary>
        public double? Sub1NormalQThirdMonth { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 客户跟踪与合同签冶形势
        /// </summary>
        public int? ContentForm { get; set; }
        #endregion

        #region 构造方法
        /// <summary>
        /// Leaves every property at its default: the nullable numbers, dates and bool are null,
        /// strings are null, and CoTaskType holds the enum's zero value.
        /// </summary>
        public NumberTaskInfo()
        { }
        /// <summary>
        /// 通过Row初始化
        /// </summary>
        /// <param name="row">Row对象</param>
        public NumberTaskInfo(DataRow row)
        {
            // A null row is not an error: no column is read and the object comes back exactly as
            // the parameterless constructor would leave it.
            if (row != null)
            {
                // All reads below go through this one reader. Each string literal is a column name
                // that must match the row's column, so renaming a property here does not change
                // the column it reads.
                ZalvoLio.Common.DataReader.ISqlDbFieldReader dfr = DbFieldReaderFactory.CreateReader(row);

                // Every read is independent and is assigned straight to its property, with no
                // range or consistency checks between fields. For example, MinTask is stored even
                // if it is larger than NormalTask or SpurtTask.
                CoObjectTypeID = dfr.ReadString("CoObjectTypeID");
                // Nullable<int>.Value throws InvalidOperationException when ReadInt returns null,
                // so a row with no CoTaskType value cannot be loaded. The cast accepts any
                // integer, so 99 becomes (TaskType)99 even if TaskType declares no such member.
                CoTaskType = (TaskType)dfr.ReadInt("CoTaskType").Value;
                CurrentReturnedMoney = dfr.ReadDouble("CurrentReturnedMoney");
                // Unlike CoTaskType, ID keeps the reader's nullable result, so it ends up null
                // rather than throwing if the reader returns null.
                ID = dfr.ReadInt("ID");
                InterunitName = dfr.ReadString("InterunitName");
                InterunitTypeID = dfr.ReadString("InterunitTypeID");
                // IsTemplete stays a nullable bool, so null and false remain distinct.
                // ServiceExtendFiledsInfo does it differently and folds a null read into false.
                IsTemplete = dfr.ReadBool("IsTemplete");
                MinTask = dfr.ReadDouble("MinTask");
                NormalTask = dfr.ReadDouble("NormalTask");
                ProductName = dfr.ReadString("ProductName");
                ProductTypeID = dfr.ReadString("ProductTypeID");
                ProjectContent = dfr.ReadString("ProjectContent");
                // No check ties the two dates together, so an end date earlier than
                // ProjectStartDate is stored as given.
                ProjectEndDate = dfr.ReadDateTime("ProjectEndDate");
                ProjectReturnedMoney = dfr.ReadDouble("ProjectReturnedMoney");
                ProjectStartDate = dfr.ReadDateTime("ProjectStartDate");
                ProjectViewsResult = dfr.ReadString("ProjectViewsResult");
                ProjectViewsSandard = dfr.ReadString("ProjectViewsSandard");
                SpurtTask = dfr.ReadDouble("SpurtTask");
                ScheduleTypeID = dfr.ReadString("ScheduleTypeID");
                // The previous and current money figures and both ratios are copied as stored; no
                // ratio is computed from the money columns here. CurrentCompleteRatio is whatever
                // the row holds, not CurrentReturnedMoney divided by any target.
                PreviousProjectMoney = dfr.ReadDouble("PreviousProjectMoney");
                PreviousCurrentMoney = dfr.ReadDouble("PreviousCurrentMoney");
                PreviousCompleteRatio = dfr.ReadDouble("PreviousCompleteRatio");
                CurrentCompleteRatio = dfr.ReadDouble("CurrentCompleteRatio");

                // The Sub1Normal block copies the quarter, month, week, ten-day and Q shares, one
                // column each. Nothing checks that a group adds up to a whole: Q1 to Q4 read as
                // 30, 30, 20 and 10 are stored unchanged.
                Sub1NormalQ1 = dfr.ReadDouble("Sub1NormalQ1");
                Sub1NormalQ2 = dfr.ReadDouble("Sub1NormalQ2");
                Sub1NormalQ3 = dfr.ReadDouble("Sub1NormalQ3");
                Sub1NormalQ4 = dfr.ReadDouble("Sub1NormalQ4");
                Sub1NormalJan = dfr.ReadDouble("Sub1NormalJan");
                Sub1NormalFeb = dfr.ReadDouble("Sub1NormalFeb");
                Sub1NormalMar = dfr.ReadDouble("Sub1NormalMar");
                Sub1NormalApr = dfr.ReadDouble("Sub1NormalApr");
                Sub1NormalMay = dfr.ReadDouble("Sub1NormalMay");
                Sub1NormalJun = dfr.ReadDouble("Sub1NormalJun");
                Sub1NormalJul = dfr.ReadDouble("Sub1NormalJul");
                Sub1NormalAug = dfr.ReadDouble("Sub1NormalAug");
                Sub1NormalSep = dfr.ReadDouble("Sub1NormalSep");
                Sub1NormalOct = dfr.ReadDouble("Sub1NormalOct");
                Sub1NormalNov = dfr.ReadDouble("Sub1NormalNov");
                Sub1NormalDec = dfr.ReadDouble("Sub1NormalDec");
                // Sub1NormalFirstMonth, SecondMonth and ThirdMonth are columns separate from
                // Sub1NormalQFirstMonth and its siblings below. Swapping the literals would load
                // one set into the other with no error raised.
                Sub1NormalFirstMonth = dfr.ReadDouble("Sub1NormalFirstMonth");
                Sub1NormalSecondMonth = dfr.ReadDouble("Sub1NormalSecondMonth");
                Sub1NormalThirdMonth = dfr.ReadDouble("Sub1NormalThirdMonth");
                Sub1NormalFirstWeek = dfr.ReadDouble("Sub1NormalFirstWeek");
                Sub1NormalSecondWeek = dfr.ReadDouble("Sub1NormalSecondWeek");
                Sub1NormalThirdWeek = dfr.ReadDouble("Sub1NormalThirdWeek");
                Sub1NormalFourthWeek = dfr.ReadDouble("Sub1NormalFourthWeek");
                Sub1NormalFifthWeek = dfr.ReadDouble("Sub1NormalFifthWeek");
                // These three columns hold the ten-day period shares and are read independently of
                // the monthly columns above.
                Sub1NormalBeginMonth = dfr.ReadDouble("Sub1NormalBeginMonth");
                Sub1NormalMiddleMonth = dfr.ReadDouble("Sub1NormalMiddleMonth");
                Sub1NormalEndMonth = dfr.ReadDouble("Sub1NormalEndMonth");
                // Sub1NormalQ is a single value read beside its three month columns; no relation
                // between it and them is computed or checked.
                Sub1NormalQ = dfr.ReadDouble("Sub1NormalQ");
                Sub1NormalQFirstMonth = dfr.ReadDouble("Sub1NormalQFirstMonth");
                Sub1NormalQSecondMonth = dfr.ReadDouble("Sub1NormalQSecondMonth");
                Sub1NormalQThirdMonth = dfr.ReadDouble("Sub1NormalQThirdMonth");

                // Content is free text. ContentForm is read as a nullable int and stored without
                // being mapped to any enum.
                Content = dfr.ReadString("Content");
                ContentForm = dfr.ReadInt("ContentForm");
            }
        }
        #endregion
    }
}
