/*
 * Describes one fee item: its fee type, the business document it came from, the amount, the date,
 * a remark, the internal unit, the usage and the department. The row constructor copies the
 * columns of the same names and turns the source document type from its database string into
 * CrmBizObjectType. SourceBillTypeName turns that enum back into display text through a name
 * table.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
namespace ZalvoLio.Model
{
    /// <summary>
    /// 费用项目信息类
    /// </summary>
    public class FeeItemInfo : EntityBase
    {
        /// <summary>
        /// 流水号(主键)
        /// </summary>
        public long? ID { get; set; }

        /// <summary>
        /// 费用种类ID
        /// </summary>
        public string FeeTypeID { get; set; }

        /// <summary>
        /// 费用种类
        /// </summary>
        public string FeeType { get; set; }

        /// <summary>
        /// 费用种类名称
        /// </summary>
        public string FeeTypeName { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public System.Nullable<CrmBizObjectType> SourceBillType { get; set; }

        /// <summary>
        /// 来源单据类型名称
        /// </summary>
        public string SourceBillTypeName
        {
            // Returns an empty string when no source type was read. Otherwise it looks up the enum
            // member's name, as given by ToString, in dict and returns that entry's text.
            get
            {
                if (!this.SourceBillType.HasValue)
                {
                    return string.Empty;
                }

                return this.dict[this.SourceBillType.Value.ToString()].ToString();
            }
        }

        /// <summary>
        /// Name table for CrmBizObjectType, built by EnumNameConvert.GetNamedEnumNameDict. As an
        /// instance field initializer it runs once for every FeeItemInfo constructed, including
        /// ones made by the parameterless constructor.
        /// </summary>
        System.Collections.Hashtable dict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));

        /// <summary>
        /// 来源单据ID(用于记录证件表中的证件ID与合同批文表中的合同ID)
        /// </summary>
        public string SourceBillTypeID { get; set; }


        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 实际费用日期
        /// </summary>
        public DateTime? RealDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 内部单位类型ID
        /// </summary>
        public string InterunitTypeId { get; set; }

        /// <summary>
        /// 内部单位名称
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        /// 费用用途ID
        /// </summary>
        public string FeeUseTypeID { get; set; }

        /// <summary>
        /// 费用用途
        /// </summary>
        public string FeeUseName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// Leaves Money at 0 and every nullable property null.
        /// </summary>
        public FeeItemInfo()
        {

        }

        public FeeItemInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);
                ID = db.ReadLong("ID");
                FeeTypeID = db.ReadString("FeeTypeID");
                FeeType = db.ReadString("FeeType");
                FeeTypeName = db.ReadString("FeeTypeName");
                // The column is converted only when it holds non-whitespace text, so a null or
                // blank value leaves SourceBillType null and SourceBillTypeName empty.
                if (!string.IsNullOrWhiteSpace(db.ReadString("SourceBillType")))
                {
                    SourceBillType = CrmBizObjectTypeDBMap.FromDBString(db.ReadString("SourceBillType"));
                }
                SourceBillTypeID = db.ReadString("SourceBillTypeID");

                // Money is a non-nullable decimal, so when the reader returns no value it keeps
                // the default 0. The column is read twice, once to test it and once to take the
                // value.
                if (db.ReadDecimal("Money").HasValue)
                {
                    Money = db.ReadDecimal("Money").Value;
                }

                Remark = db.ReadString("Remark");
                RealDate = db.ReadDateTime("RealDate");

                InterunitTypeId = db.ReadString("InterunitTypeId");
                InterunitName = db.ReadString("InterunitName");
                FeeUseTypeID = db.ReadString("FeeUseTypeID");
                FeeUseName = db.ReadString("FeeUseName");
                Department = db.ReadString("Department");
                DepartmentName = db.ReadString("DepartmentName");
            }
        }

    }
}
