/*
 * Holds one employee's salary-bill password record, with audit fields for creation and last edit,
 * and can be filled from a data row through a reader made by DbFieldReaderFactory. Pwd, AffirmPwd
 * and OldPwd share the type, but the row constructor reads only Pwd, so AffirmPwd and OldPwd stay
 * null on records built from a row.
 */
namespace ZalvoLio.Model
{
     using System;
    using System.Data;
    using ZalvoLio.Common.DataReader;
    using ZalvoLio.Common;

    [Serializable]
    public class SalaryBillPwdInfo
    {
        public int? Id { get; set; }

        /// <summary>
        /// 人主态
        /// </summary>
        public string EmployeeTypeId { get; set; }

        /// <summary>
        /// 人员姓名
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd { get; set; }
        /// <summary>
        /// 确认密码
        /// </summary>
        public string AffirmPwd { get; set; }
        /// <summary>
        /// 原密码
        /// </summary>
        public string OldPwd { get; set; }

        /// <summary>
        /// 是否初始密码
        /// </summary>
        public bool? IsInitPwd { get; set; }

        /// <summary>
        /// 密码类型
        /// </summary>
        public SalaryBillPwdType PwdType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 创建人主态
        /// </summary>
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 编辑时间
        /// </summary>
        public DateTime? ModifyTime { get; set; }
        /// <summary>
        /// 编辑人主态
        /// </summary>
        public string EditorTypeId { get; set; }

        /// <summary>
        /// 编辑人姓名
        /// </summary>
        public string EditorName { get; set; }

        /// <summary>
        /// Leaves every property at its default, with PwdType at the enum's zero value.
        /// </summary>
        public SalaryBillPwdInfo()
        {
        }

        public SalaryBillPwdInfo(DataRow row)
        {
            // A null row skips all reads, giving the same state as the parameterless constructor.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Id = reader.ReadInt("Id");
                this.EmployeeTypeId = reader.ReadString("EmployeeTypeId");
                this.EmployeeName = reader.ReadString("EmployeeName");
                this.Pwd = reader.ReadString("Pwd");
                this.IsInitPwd = reader.ReadBool("IsInitPwd");
                // The row must carry a non-null PwdType, since Value on an empty int? throws
                // InvalidOperationException. The cast does not check the number, so any integer
                // becomes a SalaryBillPwdType even if no member has that value.
                this.PwdType = (SalaryBillPwdType)reader.ReadInt("PwdType").Value;
                this.CreateTime = reader.ReadDateTime("CreateTime");
                this.CreatorTypeId = reader.ReadString("CreatorTypeId");
                this.CreatorName = reader.ReadString("CreatorName");
                this.ModifyTime = reader.ReadDateTime("ModifyTime");
                this.EditorTypeId = reader.ReadString("EditorTypeId");
                this.EditorName = reader.ReadString("EditorName");
            }
        }
    }
}
