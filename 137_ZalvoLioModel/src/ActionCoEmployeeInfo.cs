/*
 * Holds one collaborating employee's record for an activity, fee, contract or service, built
 * either by setters or from a DataRow. The row constructor reads each column through an
 * ISqlDbFieldReader made for that row. It keeps nullable dates and CheckStatus as read, turns
 * missing integers into 0 or false, and turns an unknown Style name into Exector.
 */
using ZalvoLio.Common.DataReader;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    [Serializable]
    /// <summary>
    /// 活动、费用、合同、服务对象的协同员工模型
    /// </summary>
    public class ActionCoEmployeeInfo
    {
        /// <summary>
        /// 回应的协同时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 创建者类型编号
        /// </summary>
        public string CreatorTypeId { get; set; }
        /// <summary>
        /// 协同处理过程中，分步骤完成的日志信息
        /// </summary>
        public TaskCompleteStateType Status { get; set; }
        /// <summary>
        /// 员工类型编号
        /// </summary>
        public string EmployeeTypeID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EmployeeName { get; set; }
        /// <summary>
        /// 完成指标时间
        /// </summary>
        public DateTime? FinishDate { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead { get; set; }
        /// <summary>
        /// 活动、费用、合同、服务对象编号
        /// </summary>
        public string MyTaskTypeID { get; set; }
        /// <summary>
        /// 阅读时间
        /// </summary>
        public DateTime? ReadDate { get; set; }
        /// <summary>
        /// 样式类型
        /// </summary>
        public ActionCoEmployeeType Style { get; set; }

        /// <summary>
        /// 是否检查状态
        /// </summary>
        public bool? CheckStatus { get; set; }
        /// <summary>
        /// 协助人员评论
        /// </summary>
        public string Remark { get; set; }
        public ActionCoEmployeeInfo()
        {

        }

        /// <summary>
        /// A null row leaves every property at its default, the same as the parameterless
        /// constructor.
        /// </summary>
        public ActionCoEmployeeInfo(DataRow row)
        {
            if (row != null)
            {
                // Scratch value reused for each nullable integer column read below.
                int? dbVal;
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.CreateDate = sqlReader.ReadDateTime("coCreateDate");
                this.CreatorTypeId = sqlReader.ReadString("coCreatortypeid");
                dbVal = sqlReader.ReadInt("coStatus");
                // A null coStatus becomes 0 cast to TaskCompleteStateType; any stored number is
                // cast without checking that it is a defined member.
                this.Status = (TaskCompleteStateType)(dbVal.HasValue ? dbVal.Value : 0);
                this.EmployeeTypeID = sqlReader.ReadString("EmployeeTypeID");
                this.EmployeeName = sqlReader.ReadString("EmployeeName");
                this.FinishDate = sqlReader.ReadDateTime("FinishDate");
                dbVal = sqlReader.ReadInt("ID");
                // A null ID gives 0, so 0 also stands for no value.
                this.ID = dbVal.HasValue ? dbVal.Value : 0;
                dbVal = sqlReader.ReadInt("isRead");
                // Any non-zero isRead gives true, so 2 reads as true just as 1 does; 0 or null
                // gives false.
                this.IsRead = dbVal.HasValue ? Convert.ToBoolean(dbVal) : false;
                this.MyTaskTypeID = sqlReader.ReadString("MyTaskTypeID");
                this.ReadDate = sqlReader.ReadDateTime("ReadDate");
                var tempStyleStr = sqlReader.ReadString("Style");
                // Enum.IsDefined needs the exact member name, case included. A null Style or an
                // unknown name falls back to Exector.
                if (tempStyleStr != null && Enum.IsDefined(typeof(ActionCoEmployeeType), tempStyleStr))
                {
                    // This is only reached after the name check, so Parse here never meets an
                    // unknown name.
                    this.Style = (ActionCoEmployeeType)Enum.Parse(typeof(ActionCoEmployeeType), tempStyleStr);
                }
                else
                {
                    this.Style = ActionCoEmployeeType.Exector;
                }

                // CheckStatus stays nullable, so a null from ReadBool is kept rather than turned
                // into false.
                this.CheckStatus = sqlReader.ReadBool("CheckStatus");
                this.Remark = sqlReader.ReadString("Remark");
            }
        }
    }
}
