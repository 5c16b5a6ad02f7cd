/*
 * An added field of a workflow node, read from one DataRow. ID, node, name, the definition text
 * and three enum settings come from the row. Result, dataText, PicFieldList and PicFieldDic are
 * not read here and stay null until callers fill them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（WorkFlowNewField）
    /// </summary>
    [Serializable]
    public class WorkFlowNewField
    {
        public WorkFlowNewField()
        {
        }

        public WorkFlowNewField(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.ID = reader.ReadInt("ID");
                this.NodeID = reader.ReadInt("NodeID");
                this.NodeName = reader.ReadString("NodeName");
                this.NewFieldName = reader.ReadString("NewFieldName");
                // The column is named Type, not FieldType. A null reading becomes 0 before the
                // cast, and the cast has no range check, so an unknown number is kept as an
                // undefined enum value. ResultType and PicType below follow the same rule.
                this.FieldType = (WFNewFieldType)(reader.ReadInt("Type") ?? 0);
                this.dataVal = reader.ReadString("dataVal");
                this.ResultType = (WFMathFieldResultType)(reader.ReadInt("ResultType") ?? 0);
                this.PicType = (WFPicFieldShowType)(reader.ReadInt("PicType") ?? 0);
            }
        }

        public int? ID { get; set; }

        public int? NodeID { get; set; }

        public string NodeName { get; set; }

        public string NewFieldName { get; set; }

        /// <summary>
        /// 字段类型（列 Type）：数学字段或图形字段
        /// </summary>
        public WFNewFieldType FieldType { get; set; }

        /// <summary>
        /// 字段定义：以 &amp; 分隔的项，每项为 字段~表单 或 常量/运算符
        /// </summary>
        public string dataVal { get; set; }

        public WFMathFieldResultType ResultType { get; set; }

        public WFPicFieldShowType PicType { get; set; }

        /// <summary>
        /// 计算结果（数学字段）
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 公式的显示文本
        /// </summary>
        public string dataText { get; set; }

        /// <summary>
        /// 图形字段的字段名列表（逗号分隔）
        /// </summary>
        public string PicFieldList { get; set; }

        /// <summary>
        /// 图形字段的 字段名=值 列表（&amp; 分隔）
        /// </summary>
        public string PicFieldDic { get; set; }
    }
}
