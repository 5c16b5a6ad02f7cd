/*
 * Describes one form field's settings for the form designer. A public parameterless constructor
 * plus [XmlAttribute] properties let XmlSerializer read and write it as an element with
 * attributes, and the DataRow constructor loads the same properties from a query row through
 * ISqlDbFieldReader. Integer columns collapse NULL to 0, while text columns keep whatever the
 * reader returns, including null.
 */
using System.Data;
using ZalvoLio.Common.DataReader;
using System.Xml.Serialization;

namespace ZalvoLio.Model
{
    /// <summary>
    /// FieldID is the only property without [XmlAttribute], so XmlSerializer writes it as a child
    /// element while every other property becomes an attribute of the element.
    /// </summary>
    public class FormFieldUseInfo
    {
        /// <summary>
        /// 表单ID
        /// </summary>
        [XmlAttribute]
        public int FormID { get; set; }

        /// <summary>
        /// 字段ID
        /// </summary>
        public int FieldID { get; set; }

        /// <summary>
        /// 表前缀
        /// </summary>
        [XmlAttribute]
        public string TablePrefix { get; set; }

        /// <summary>
        /// 是否从表
        /// </summary>
        [XmlAttribute]
        public int isDetail { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        [XmlAttribute]
        public string FieldName { get; set; }

        /// <summary>
        /// 是否使用
        /// </summary>
        [XmlAttribute]
        public int isUsed { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        [XmlAttribute]
        public int FieldType { get; set; }

        /// <summary>
        /// 字段标题
        /// </summary>
        [XmlAttribute]
        public string Caption { get; set; }

        /// <summary>
        /// 自定义ID
        /// </summary>
        [XmlAttribute]
        public int CustormID { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        [XmlAttribute]
        public int DataType { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        [XmlAttribute]
        public string DefaultValue { get; set; }

        /// <summary>
        /// 是否允许为空
        /// </summary>
        [XmlAttribute]
        public int isAllowNull { get; set; }

        /// <summary>
        /// 选项
        /// </summary>
        [XmlAttribute]
        public string Items { get; set; }

        /// <summary>
        /// 精度
        /// </summary>
        [XmlAttribute]
        public int Digital { get; set; }

        /// <summary>
        /// 是否汇总
        /// </summary>
        [XmlAttribute]
        public int calSum { get; set; }

        /// <summary>
        /// 取值标志
        /// </summary>
        [XmlAttribute]
        public int getValueFlag { get; set; }

        /// <summary>
        /// 系统字段
        /// </summary>
        [XmlAttribute]
        public int isSystem { get; set; }

        /// <summary>
        /// 只读
        /// </summary>
        [XmlAttribute]
        public int ReadOnly { get; set; }

        /// <summary>
        /// 最大长度
        /// </summary>
        [XmlAttribute]
        public int MaxLength { get; set; }


        /// <summary>
        /// 显示中文大写类型
        /// </summary>
        [XmlAttribute]
        public int ShowChineseType { get; set; }

        /// <summary>
        /// 汇总显示中文大写
        /// </summary>
        [XmlAttribute]
        public int SumShowChineseType { get; set; }

        /// <summary>
        /// 数值格式
        /// </summary>
        [XmlAttribute]
        public int DataFormat { get; set; }


        /// <summary>
        /// 设计器顺序
        /// </summary>
        [XmlAttribute]
        public int FormDesignOrder { get; set; }


        /// <summary>
        /// 表达式
        /// </summary>
        [XmlAttribute]
        public string Expression { get; set; }

        /// <summary>
        /// 所用到的PrefixField
        /// </summary>
        [XmlAttribute]
        public string ExpressFields { get; set; }

        /// <summary>
        /// expressFields另一句有单引号的表达式所用到的PrefixField
        /// </summary>
        [XmlAttribute]
        public string CoExpressFields { get; set; }

        /// <summary>
        /// 从哪个字段取值
        /// </summary>
        [XmlAttribute]
        public string MapPropertyField { get; set; }

        /// <summary>
        /// 调用什么方法
        /// </summary>
        [XmlAttribute]
        public string MapProperty { get; set; }

        /// <summary>
        /// MapProperty的中文名
        /// </summary>
        [XmlAttribute]
        public string MapPropertyFieldName { get; set; }

        /// <summary>
        /// 表达式
        /// </summary>
        [XmlAttribute]
        public string CoMapPropertyFields { get; set; }

        /// <summary>
        /// 表达式
        /// </summary>
        [XmlAttribute]
        public string CoFields { get; set; }

        /// <summary>
        /// 表达式
        /// </summary>
        [XmlAttribute]
        public string TableName { get; set; }



        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// reading XML; all ints start at 0 and all strings at null.
        /// </summary>
        public FormFieldUseInfo()
        { }

        /// <summary>
        /// Each property is read from the column of the same name. Renaming a property does not
        /// change which column is read, so the two must be changed together.
        /// </summary>
        public FormFieldUseInfo(DataRow row)
        {
            // A null row leaves the object as the parameterless constructor does, with no
            // exception.
            if (row != null)
            {
                // One reader serves every column of this row, and each assignment stands alone, so
                // the order of the reads has no effect on the result.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // NULL becomes 0 through the ?? fallback. A missing value therefore cannot be
                // told apart from a stored 0, for example MaxLength 0 or FormDesignOrder 0.
                this.FormID = reader.ReadInt("FormID") ?? 0;
                this.FieldID = reader.ReadInt("FieldID") ?? 0;
                // String columns are stored as returned, without trimming or turning null into an
                // empty string, so users of TablePrefix, FieldName and the like must allow null.
                this.TablePrefix = reader.ReadString("TablePrefix");
                // isDetail, isUsed, isAllowNull, calSum, isSystem and ReadOnly are flags held as
                // ints, so any non-zero stored number is kept as is rather than narrowed to 1.
                this.isDetail = reader.ReadInt("isDetail") ?? 0;
                this.FieldName = reader.ReadString("FieldName");
                this.isUsed = reader.ReadInt("isUsed") ?? 0;
                this.FieldType = reader.ReadInt("FieldType") ?? 0;
                this.Caption = reader.ReadString("Caption");
                this.CustormID = reader.ReadInt("CustormID") ?? 0;
                this.DataType = reader.ReadInt("DataType") ?? 0;
                this.DefaultValue = reader.ReadString("DefaultValue");
                this.isAllowNull = reader.ReadInt("isAllowNull") ?? 0;
                this.Items = reader.ReadString("Items");
                // Digital and DataFormat fall back to 0 when missing, so formatting code sees a
                // zero setting rather than an absent one.
                this.Digital = reader.ReadInt("Digital") ?? 0;
                this.calSum = reader.ReadInt("calSum") ?? 0;
                this.getValueFlag = reader.ReadInt("getValueFlag") ?? 0;
                this.isSystem = reader.ReadInt("isSystem") ?? 0;
                this.ReadOnly = reader.ReadInt("ReadOnly") ?? 0;
                this.MaxLength = reader.ReadInt("MaxLength") ?? 0;
                // ShowChineseType and SumShowChineseType are copied as raw ints with no check
                // against any range.
                this.ShowChineseType = reader.ReadInt("ShowChineseType") ?? 0;
                this.SumShowChineseType = reader.ReadInt("SumShowChineseType") ?? 0;
                this.DataFormat = reader.ReadInt("DataFormat") ?? 0;
                // FormDesignOrder falls back to 0 like the others, so several rows with a NULL
                // order all share position 0 and sorting on it cannot separate them.
                this.FormDesignOrder = reader.ReadInt("FormDesignOrder") ?? 0;

                // The expression-related columns are text copied verbatim, with no parsing or
                // validation of their content at load time.
                this.Expression = reader.ReadString("Expression");
                this.ExpressFields = reader.ReadString("ExpressFields");
                this.CoExpressFields = reader.ReadString("CoExpressFields");
                this.MapPropertyField = reader.ReadString("MapPropertyField");
                this.MapProperty = reader.ReadString("MapProperty");
                this.MapPropertyFieldName = reader.ReadString("MapPropertyFieldName");
                this.CoMapPropertyFields = reader.ReadString("CoMapPropertyFields");
                this.CoFields = reader.ReadString("CoFields");
                // TableName is likewise left null when the reader yields null.
                this.TableName = reader.ReadString("TableName");
            }
        }
    }
}
