/*
 * Carries the pool settings of one style type, read column by column from a data row. Most
 * thresholds come as a day count paired with a Chk flag of the same suffix, such as NoSaleTaskDays
 * with ChkNoSaleTaskDays. Every property that is not a string or a list has a nullable type, so an
 * unset value can be told apart from zero or false.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.Model
{
    [Serializable]
    public class PublicSetting
    {
        public string StyleTypeId { get; set; }
        public string StyleName { get; set; }
        public int? ViewObjectRights { get; set; }
        public bool? IsOnlyOne { get; set; }
        public int? NoSaleTaskDays { get; set; }
        public int? NoSaleTaskStatusChange { get; set; }
        public int? NoSaleTaskEndDays { get; set; }
        public int? NoSaleRecordDays { get; set; }
        public int? NoScheduleDays { get; set; }
        public bool? ChkNoScheduleDays { get; set; }
        public bool? ChkNoSaleTaskDays { get; set; }
        public bool? ChkNoSaleTaskStatusChange { get; set; }
        public bool? ChkNoSaleTaskEndDays { get; set; }
        public bool? ChkNoSaleRecordDays { get; set; }
        public bool? IsAllocationDeal { get; set; }
        public bool? IsAllocationComplete { get; set; }
        public bool? CheckAllocationDate { get; set; }
        public DateTime? AllocationDate { get; set; }
        /// <summary>
        /// IsNoSetting is never filled from the row and keeps whatever the caller assigns.
        /// </summary>
        public bool? IsNoSetting { get; set; }
        /// <summary>
        /// UserList and ManagerList are not read from the row, and neither constructor creates
        /// them, so they start as null.
        /// </summary>
        public List<UserInfo> UserList { get; set; }
        public List<UserInfo> ManagerList { get; set; }
        public int? MaxUse { get; set; }
        public bool? IsReceiveInterunit { get; set; }
        public int? ProtectDays { get; set; }
        public bool? IsChangeInterunitManager { get; set; }

        public PublicSetting()
            : base()
        { }

        /// <summary>
        /// Chains to the parameterless constructor, which adds nothing beyond object construction,
        /// so every property starts at its default before the row is read, and a null row leaves
        /// them all null.
        /// </summary>
        public PublicSetting(DataRow row)
            : this()
        {
            if (row != null)
            {
                // Columns are looked up by exact name, and each assignment is independent, so the
                // order of the reads has no effect.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.IsReceiveInterunit = reader.ReadBool("IsReceiveInterunit");
                this.ProtectDays = reader.ReadInt("ProtectDays");
                this.MaxUse = reader.ReadInt("MaxUse");
                this.StyleTypeId = reader.ReadString("StyleTypeId");
                this.ViewObjectRights = reader.ReadInt("ViewObjectRights");
                this.IsOnlyOne = reader.ReadBool("IsOnlyOne");
                this.NoSaleTaskDays = reader.ReadInt("NoSaleTaskDays");
                this.NoSaleTaskStatusChange = reader.ReadInt("NoSaleTaskStatusChange");
                this.NoSaleTaskEndDays = reader.ReadInt("NoSaleTaskEndDays");
                this.NoSaleRecordDays = reader.ReadInt("NoSaleRecordDays");
                this.ChkNoSaleTaskDays = reader.ReadBool("ChkNoSaleTaskDays");
                this.ChkNoSaleTaskStatusChange = reader.ReadBool("ChkNoSaleTaskStatusChange");
                this.ChkNoSaleTaskEndDays = reader.ReadBool("ChkNoSaleTaskEndDays");
                this.ChkNoSaleRecordDays = reader.ReadBool("ChkNoSaleRecordDays");
                this.NoScheduleDays = reader.ReadInt("NoScheduleDays");
                this.ChkNoScheduleDays = reader.ReadBool("ChkNoScheduleDays");
                this.IsAllocationDeal = reader.ReadBool("IsAllocationDeal");
                this.IsAllocationComplete = reader.ReadBool("IsAllocationComplete");
                this.StyleName = reader.ReadString("StyleName");
                this.CheckAllocationDate = reader.ReadBool("CheckAllocationDate");
                this.AllocationDate = reader.ReadDateTime("AllocationDate");
                this.IsChangeInterunitManager = reader.ReadBool("IsChangeInterunitManager");
            }
        }
    }
}
