/*
 * Holds one record tying a CRM employee to a BangWoBa service agent name, along with the creator's
 * type ID, name and creation date, for the staff pages. It is populated either by model binding
 * via the empty constructor or from a data row via the shared field reader.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.HelpMeManage
{
    /// <summary>
    /// 帮我吧专员信息 类
    /// </summary>
    [Serializable]
    public class HelpMeKfInfo
    {
        /// <summary>
        /// 客服ID
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// CRM职员类型值
        /// </summary>
        public string EmployeeTypeId { get; set; }

        /// <summary>
        /// CRM职员姓名
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 帮我吧客服的名称
        /// </summary>
        public string BwbId { get; set; }

        /// <summary>
        /// 创建人类型值
        /// </summary>
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDate { get; set; }
        public HelpMeKfInfo() { }

        public HelpMeKfInfo(DataRow row)
        {
            // With a null row every property stays null. Id and CreateDate are nullable, so
            // missing values in a row stay null instead of turning into defaults.
            if (row != null)
            {
                ISqlDbFieldReader r = DbFieldReaderFactory.CreateReader(row);
                this.Id = r.ReadInt("ID");
                this.EmployeeTypeId = r.ReadString("EmployeeTypeID");
                this.EmployeeName = r.ReadString("EmployeeName");
                this.BwbId = r.ReadString("BwbId");
                this.CreatorTypeId = r.ReadString("CreatorTypeID");
                this.CreatorName = r.ReadString("CreatorName");
                this.CreateDate = r.ReadDateTime("CreateDate");
            }
        }
    }
}
