/*
 * Builds one range entry either empty or from a DataRow through an ISqlDbFieldReader; a null row
 * leaves all four properties at their defaults.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 论坛栏目的执行人/接收人(CRM_BbsColumnCoEmployee 的一行):人员或岗位
    /// </summary>
    public class BbsRangeInfo
    {
        /// <summary>
        /// 人员或岗位的TypeID(列 DataValue)
        /// </summary>
        public string TypeID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 0 人员,1 岗位(列 UserRange)
        /// </summary>
        public UserRangeType RangeType { get; set; }

        /// <summary>
        /// 执行人或接收人(列 Style,存成员名)
        /// </summary>
        public FlowUseType UseType { get; set; }

        public BbsRangeInfo() { }

        public BbsRangeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = reader.ReadString("TypeID");
                this.Name = reader.ReadString("Name");
                // A null UserRange is cast from 0; any other number is cast without a range check.
                this.RangeType = (UserRangeType)(reader.ReadInt("UserRange") ?? 0);
                FlowUseType useType;
                // Style text is parsed case-sensitively as a member name or number; text that does
                // not parse leaves UseType at its default value.
                if (Enum.TryParse(reader.ReadString("Style"), out useType))
                    this.UseType = useType;
            }
        }
    }
}
