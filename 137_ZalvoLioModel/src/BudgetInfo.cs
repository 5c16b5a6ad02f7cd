/*
 * Holds one budget or budget-adjustment header, built empty or read from a DataRow through an
 * ISqlDbFieldReader. The row constructor casts ints to enums, turns null flag reads into false and
 * maps the check and sign states from their stored text with fixed fallbacks. It does not fill
 * BudgetItem, so that list stays null until a caller loads the items and assigns them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 预算（及预算调整）：预算主表一行，BudgetItem 为预算项
    /// </summary>
    [Serializable]
    public class BudgetInfo
    {
        /// <summary>业务号</summary>
        public string TypeID { get; set; }

        /// <summary>预算名称</summary>
        public string Subject { get; set; }

        /// <summary>部门</summary>
        public string Department { get; set; }

        /// <summary>预算周期（月/季）</summary>
        public FeeTargetType Flag { get; set; }

        /// <summary>年份</summary>
        public int Nian { get; set; }

        /// <summary>预算主体（部门/员工）</summary>
        public FeeYszt Yszt { get; set; }

        /// <summary>主体部门</summary>
        public string ZtDepartmentTypeID { get; set; }

        public string ZtDepartmentName { get; set; }

        /// <summary>主体员工</summary>
        public string ZtEmployeeTypeID { get; set; }

        public string ZtEmployeeName { get; set; }

        /// <summary>
        /// Gdjg through Akm are non-nullable flags, each read with ?? false so a null column gives
        /// false.
        /// </summary>
        public bool Gdjg { get; set; }

        public bool Gdwcjg { get; set; }

        public bool Jyjg { get; set; }

        public bool Jyskjg { get; set; }

        public bool Htjg { get; set; }

        public bool Htskjg { get; set; }

        public bool Akm { get; set; }

        /// <summary>审批状态</summary>
        public CheckStateType CheckState { get; set; }

        /// <summary>签收状态</summary>
        public SignStateType SignState { get; set; }

        public string CreatorTypeID { get; set; }

        public string EditorTypeID { get; set; }

        /// <summary>预算调整：所调整的预算</summary>
        public string ParentTypeID { get; set; }

        public string Remark { get; set; }

        /// <summary>预算项</summary>
        public List<BudgetItemInfo> BudgetItem { get; set; }

        /// <summary>
        /// Leaves strings and BudgetItem null, Nian 0 and each enum at its zero value.
        /// </summary>
        public BudgetInfo()
        {
        }

        public BudgetInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = reader.ReadString("TypeID");
                this.Subject = reader.ReadString("Subject");
                this.Department = reader.ReadString("Department");
                // A null Flag or Yszt is cast from 0, giving the enum's zero value; a number with
                // no matching member is cast unchanged.
                this.Flag = (FeeTargetType)(reader.ReadInt("Flag") ?? 0);
                // A missing year gives 0, not the current year.
                this.Nian = reader.ReadInt("Nian") ?? 0;
                this.Yszt = (FeeYszt)(reader.ReadInt("Yszt") ?? 0);
                this.ZtDepartmentTypeID = reader.ReadString("ZtDepartmentTypeID");
                this.ZtDepartmentName = reader.ReadString("ZtDepartmentName");
                this.ZtEmployeeTypeID = reader.ReadString("ZtEmployeeTypeID");
                this.ZtEmployeeName = reader.ReadString("ZtEmployeeName");
                this.Gdjg = reader.ReadBool("Gdjg") ?? false;
                this.Gdwcjg = reader.ReadBool("Gdwcjg") ?? false;
                this.Jyjg = reader.ReadBool("Jyjg") ?? false;
                this.Jyskjg = reader.ReadBool("Jyskjg") ?? false;
                this.Htjg = reader.ReadBool("Htjg") ?? false;
                this.Htskjg = reader.ReadBool("Htskjg") ?? false;
                this.Akm = reader.ReadBool("Akm") ?? false;
                // Where FromDBString2 returns null for the stored text, the state falls back to
                // CheckBefore; SignState below falls back to SignBefore the same way.
                this.CheckState = CheckStateTypeDBMap.FromDBString2(reader.ReadString("CheckState")) ?? CheckStateType.CheckBefore;
                this.SignState = SignStateTypeDBMap.FromDBString2(reader.ReadString("SignState")) ?? SignStateType.SignBefore;
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.EditorTypeID = reader.ReadString("EditorTypeID");
                this.ParentTypeID = reader.ReadString("ParentTypeID");
                this.Remark = reader.ReadString("Remark");
            }
        }
    }
}
