/*
 * Holds one row of per-person counts across many CRM features, with the person's Name and TypeID
 * and one nullable count per feature column. The DataRow constructor fills every property from the
 * column of the same name through a reader from DbFieldReaderFactory, and the parameterless
 * constructor leaves them all null. The class is marked Serializable, so instances can be
 * serialized as a whole with all their public auto-properties. No count is forced to a value, so a
 * missing figure stays null rather than turning into zero or an exception.
 */
using System;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
     /// <summary>
    /// CollectAnalyseInfo
    /// </summary>
    [Serializable()]
    public class CollectAnalyseInfo
    {
        /// <summary>
        /// 初始化 CollectAnalyseInfo 类新实例。
        /// </summary>
        public CollectAnalyseInfo() { }
		/// <summary>
        /// 初始化 CollectAnalyseInfo 类新实例。
        /// </summary>
        public CollectAnalyseInfo(System.Data.DataRow row)
        {
            // A null row is allowed and yields an object whose strings and counts are all null,
            // the same as the parameterless constructor; nothing below runs in that case.
            if (row != null)
            {
                // The reader comes from DbFieldReaderFactory rather than being built directly, and
                // each field below is fetched from it by its exact column name.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // Name and TypeID are the only string fields; they identify whose counts this row
                // holds.
                this.Name = reader.ReadString("Name");
                this.TypeID = reader.ReadString("TypeID");
                // Every count from here on is assigned straight from ReadInt without .Value, so
                // the nullable property keeps an empty result as null; a caller adding counts
                // together must treat null separately from 0.
                this.Schedule = reader.ReadInt("Schedule");
                this.Fee = reader.ReadInt("Fee");
                this.Bbs = reader.ReadInt("Bbs");
                this.Price = reader.ReadInt("Price");
                this.Contract = reader.ReadInt("Contract");
                this.Annex = reader.ReadInt("Annex");
                this.Email = reader.ReadInt("Email");
                this.Erp = reader.ReadInt("Erp");
                this.Form = reader.ReadInt("Form");
                this.Interunit = reader.ReadInt("Interunit");
                this.Service = reader.ReadInt("Service");
                this.Activity = reader.ReadInt("Activity");
                this.SalesTask = reader.ReadInt("SalesTask");
                this.MyTask = reader.ReadInt("MyTask");
                // AllCanReport and the fields after it follow the same pattern; adding a new
                // feature count needs a new Int32? property and one more line here with the
                // matching column name.
                this.AllCanReport = reader.ReadInt("AllCanReport");
                this.SalesRegister = reader.ReadInt("SalesRegister");
                this.Linkman = reader.ReadInt("Linkman");
                this.Notepaper = reader.ReadInt("Notepaper");
                this.SMS = reader.ReadInt("SMS");
                this.CallLog = reader.ReadInt("CallLog");
                this.Remind = reader.ReadInt("Remind");
                this.Gather = reader.ReadInt("Gather");
                this.SignIn = reader.ReadInt("SignIn");
                this.Communicate = reader.ReadInt("Communicate");
                // InterunitProduct is read from its own column and is kept apart from Interunit
                // above; the two are different counts even though their documentation begins
                // alike.
                this.InterunitProduct = reader.ReadInt("InterunitProduct");
                // ExpireFee is the last column read; the row does not need to contain columns
                // beyond these, but a column listed here that is absent depends on how the reader
                // handles unknown names.
                this.ExpireFee = reader.ReadInt("ExpireFee");
            }
        }
        /// <summary>
        /// Name(真实姓名)
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// TypeID
        /// </summary>
        public String TypeID { get; set; }
        /// <summary>
        /// Schedule(日程安排)
        /// </summary>
        public Int32? Schedule { get; set; }
        /// <summary>
        /// Fee(财务报告)
        /// </summary>
        public Int32? Fee { get; set; }
        /// <summary>
        /// Bbs(讨论区)
        /// </summary>
        public Int32? Bbs { get; set; }
        /// <summary>
        /// Price(调价记录)
        /// </summary>
        public Int32? Price { get; set; }
        /// <summary>
        /// Contract(合同管理)
        /// </summary>
        public Int32? Contract { get; set; }
        /// <summary>
        /// Annex(附件管理)
        /// </summary>
        public Int32? Annex { get; set; }
        /// <summary>
        /// Email(邮件管理)
        /// </summary>
        public Int32? Email { get; set; }
        /// <summary>
        /// Erp(ERP订单)
        /// </summary>
        public Int32? Erp { get; set; }
        /// <summary>
        /// Form(销售进度)
        /// </summary>
        public Int32? Form { get; set; }
        /// <summary>
        /// Interunit(内部销售)
        /// </summary>
        public Int32? Interunit { get; set; }
        /// <summary>
        /// Service(客户服务)
        /// </summary>
        public Int32? Service { get; set; }
        /// <summary>
        /// Activity(会议培训)
        /// </summary>
        public Int32? Activity { get; set; }
        /// <summary>
        /// SalesTask(销售任务)
        /// </summary>
        public Int32? SalesTask { get; set; }
        /// <summary>
        /// MyTask(任务指派)
        /// </summary>
        public Int32? MyTask { get; set; }
        /// <summary>
        /// AllCanReport(汇总监督)
        /// </summary>
        public Int32? AllCanReport { get; set; }
        /// <summary>
        /// SalesRegister(营销登记)
        /// </summary>
        public Int32? SalesRegister { get; set; }
        /// <summary>
        /// Linkman(联系人)
        /// </summary>
        public Int32? Linkman { get; set; }
        /// <summary>
        /// Notepaper(记事本)
        /// </summary>
        public Int32? Notepaper { get; set; }
        /// <summary>
        /// SMS(短信)
        /// </summary>
        public Int32? SMS { get; set; }
        /// <summary>
        /// CallLog(通话记录)
        /// </summary>
        public Int32? CallLog { get; set; }
        /// <summary>
        /// Remind(提醒)
        /// </summary>
        public Int32? Remind { get; set; }
        /// <summary>
        /// Gather(工作处理)
        /// </summary>
        public Int32? Gather { get; set; }
        /// <summary>
        /// SignIn(客户签到)
        /// </summary>
        public Int32? SignIn { get; set; }
        /// <summary>
        /// Communicate
        /// </summary>
        public Int32? Communicate { get; set; }
        /// <summary>
        /// Interunit(内部客户产品表)
        /// </summary>
        public Int32? InterunitProduct { get; set; }
        /// <summary>
        /// 年服务费到期统计
        /// </summary>
        public Int32? ExpireFee { get; set; }
    }

     
}
