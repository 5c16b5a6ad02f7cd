/*
 * Holds one record as a fixed set of numbered, typed value slots rather than one named property
 * per field. Seven system members come first: form, table, parent, master and template references,
 * a sort index and a nullable status. After them come thirty-five strings, twenty nullable
 * decimals, five booleans, five nullable dates and five byte arrays. Each member is a plain
 * auto-property marked DataMember for serialization, and carries a Field attribute whose name
 * repeats the property name and whose DataType matches the property's type.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model.Domain
{
    /// <summary>
    /// 动态实体类
    /// </summary>
    [DataContract]
    public class DynamicObj : MasterBase
    {
        // System Columns...

        /// <summary>
        /// 修改自定义类型的附属类型时需要指定
        /// </summary>
        [DataMember]
        [Field("FormId", DataType.String, false)]
        public string FormId
        {
            // Like every member of this class, FormId is a bare auto-property with no logic behind
            // it. It reads null until assigned, and the setter accepts any string, including an
            // empty one, without checks.
            get;
            set;
        }

        /// <summary>
        /// 该实体对应的表名
        /// </summary>
        [DataMember]
        [Field("DBTable", DataType.String, false)]
        public string DBTable
        {
            // The table name is data held on each instance, not a Table attribute on the class as
            // on TC_AppField. Objects of this one class can therefore name different tables. It is
            // null until set.
            get;
            set;
        }
        /// <summary> 
        /// 父实体Id
        /// </summary>
        [DataMember]
        [Field("ParentId", DataType.String, false)]
        public string ParentId
        {
            // The parent link is string-typed like EntityBase.Id, so it holds a plain Id value;
            // nothing in this class checks that the referenced parent exists.
            get;
            set;
        }

        /// <summary>
        /// 排序
        /// </summary>
        [DataMember]
        [Field("SortIndex", DataType.Int32, false)]
        public int SortIndex
        {
            // A non-nullable int, so an object whose SortIndex was never set reads 0 and sorts
            // alongside one given index 0 on purpose. The Field attribute declares DataType.Int32
            // to match.
            get;
            set;
        }

        /// <summary>
        /// 主实体ID 
        /// </summary>
        [DataMember]
        [Field("MasterId", DataType.String, false)]
        public string MasterId
        {
            // Kept separate from ParentId, so one record can reference two different entities at
            // once. Both are independent strings, and neither is filled from the other here.
            get;
            set;
        }

        /// <summary>
        /// 模板ID
        /// </summary>
        [DataMember]
        [Field("TemplateId", DataType.String, false)]
        public string TemplateId
        {
            // Null until assigned. A serialized record without this member deserializes with the
            // property left null, the same as for FormId and DBTable.
            get;
            set;
        }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        [Field("WFStatus", DataType.Int32, false)]
        public int? WFStatus
        {
            // Nullable, unlike SortIndex, so null tells a status that was never set apart from
            // status 0. Check HasValue or use ?? before comparing, because a lifted comparison
            // such as WFStatus > 0 is false when the value is null.
            get;
            set;
        }

        /// <summary>
        /// 文本1
        /// </summary>
        [DataMember]
        [Field("nvarchar000", DataType.String, false)]
        public string nvarchar000
        {
            // The numeric suffix is zero-based while the summary numbering starts at one. So
            // nvarchar000 is text 1, nvarchar009 is text 10 and the last slot, nvarchar034, is
            // text 35.
            get;
            set;
        }

        /// <summary>
        /// 文本2
        /// </summary>
        [DataMember]
        [Field("nvarchar001", DataType.String, false)]
        public string nvarchar001
        {
            // The Field name is the same literal as the property name. Renaming the property
            // changes its serialized member name, because DataMember sets no Name, but leaves the
            // Field string as it was, so both must be edited together.
            get;
            set;
        }

        /// <summary>
        /// 文本3
        /// </summary>
        [DataMember]
        [Field("nvarchar002", DataType.String, false)]
        public string nvarchar002
        {
            // The setter stores any string unchanged, so no length limit, trimming or null check
            // is applied at this level.
            get;
            set;
        }

        /// <summary>
        /// 文本4
        /// </summary>
        [DataMember]
        [Field("nvarchar003", DataType.String, false)]
        public string nvarchar003
        {
            get;
            set;
        }

        /// <summary>
        /// 文本5
        /// </summary>
        [DataMember]
        [Field("nvarchar004", DataType.String, false)]
        public string nvarchar004
        {
            get;
            set;
        }

        /// <summary>
        /// 文本6
        /// </summary>
        [DataMember]
        [Field("nvarchar005", DataType.String, false)]
        public string nvarchar005
        {
            // Every text slot declares DataType.String with the same third argument, false, so the
            // thirty-five slots differ only by name.
            get;
            set;
        }

        /// <summary>
        /// 文本7
        /// </summary>
        [DataMember]
        [Field("nvarchar006", DataType.String, false)]
        public string nvarchar006
        {
            get;
            set;
        }

        /// <summary>
        /// 文本8
        /// </summary>
        [DataMember]
        [Field("nvarchar007", DataType.String, false)]
        public string nvarchar007
        {
            get;
            set;
        }

        /// <summary>
        /// 文本9
        /// </summary>
        [DataMember]
        [Field("nvarchar008", DataType.String, false)]
        public string nvarchar008
        {
            get;
            set;
        }

        /// <summary>
        /// 文本10
        /// </summary>
        [DataMember]
        [Field("nvarchar009", DataType.String, false)]
        public string nvarchar009
        {
            // Names are padded to three digits: text 10 is nvarchar009, not nvarchar9. A name
            // built for text n therefore uses n minus one formatted to three digits.
            get;
            set;
        }

        /// <summary>
        /// 文本11
        /// </summary>
        [DataMember]
        [Field("nvarchar010", DataType.String, false)]
        public string nvarchar010
        {
            get;
            set;
        }

        /// <summary>
        /// 文本12
        /// </summary>
        [DataMember]
        [Field("nvarchar011", DataType.String, false)]
        public string nvarchar011
        {
            get;
            set;
        }

        /// <summary>
        /// 文本13
        /// </summary>
        [DataMember]
        [Field("nvarchar012", DataType.String, false)]
        public string nvarchar012
        {
            get;
            set;
        }

        /// <summary>
        /// 文本14
        /// </summary>
        [DataMember]
        [Field("nvarchar013", DataType.String, false)]
        public string nvarchar013
        {
            get;
            set;
        }

        /// <summary>
        /// 文本15
        /// </summary>
        [DataMember]
        [Field("nvarchar014", DataType.String, false)]
        public string nvarchar014
        {
            // Text 15. All text slots start null, so a newly created object has null, not an empty
            // string, in every one of them.
            get;
            set;
        }

        /// <summary>
        /// 文本16
        /// </summary>
        [DataMember]
        [Field("nvarchar015", DataType.String, false)]
        public string nvarchar015
        {
            get;
            set;
        }

        /// <summary>
        /// 文本17
        /// </summary>
        [DataMember]
        [Field("nvarchar016", DataType.String, false)]
        public string nvarchar016
        {
            get;
            set;
        }

        /// <summary>
        /// 文本18
        /// </summary>
        [DataMember]
        [Field("nvarchar017", DataType.String, false)]
        public string nvarchar017
        {
            get;
            set;
        }

        /// <summary>
        /// 文本19
        /// </summary>
        [DataMember]
        [Field("nvarchar018", DataType.String, false)]
        public string nvarchar018
        {
            get;
            set;
        }

        /// <summary>
        /// 文本20
        /// </summary>
        [DataMember]
        [Field("nvarchar019", DataType.String, false)]
        public string nvarchar019
        {
            // Text 20 sits at suffix 019. The string slots continue without gaps through 034,
            // while the decimal slots stop at 019.
            get;
            set;
        }

        /// <summary>
        /// 文本21
        /// </summary>
        [DataMember]
        [Field("nvarchar020", DataType.String, false)]
        public string nvarchar020
        {
            get;
            set;
        }

        /// <summary>
        /// 文本22
        /// </summary>
        [DataMember]
        [Field("nvarchar021", DataType.String, false)]
        public string nvarchar021
        {
            get;
            set;
        }

        /// <summary>
        /// 文本23
        /// </summary>
        [DataMember]
        [Field("nvarchar022", DataType.String, false)]
        public string nvarchar022
        {
            get;
            set;
        }

        /// <summary>
        /// 文本24
        /// </summary>
        [DataMember]
        [Field("nvarchar023", DataType.String, false)]
        public string nvarchar023
        {
            get;
            set;
        }

        /// <summary>
        /// 文本25
        /// </summary>
        [DataMember]
        [Field("nvarchar024", DataType.String, false)]
        public string nvarchar024
        {
            get;
            set;
        }

        /// <summary>
        /// 文本26
        /// </summary>
        [DataMember]
        [Field("nvarchar025", DataType.String, false)]
        public string nvarchar025
        {
            get;
            set;
        }

        /// <summary>
        /// 文本27
        /// </summary>
        [DataMember]
        [Field("nvarchar026", DataType.String, false)]
        public string nvarchar026
        {
            get;
            set;
        }

        /// <summary>
        /// 文本28
        /// </summary>
        [DataMember]
        [Field("nvarchar027", DataType.String, false)]
        public string nvarchar027
        {
            get;
            set;
        }

        /// <summary>
        /// 文本29
        /// </summary>
        [DataMember]
        [Field("nvarchar028", DataType.String, false)]
        public string nvarchar028
        {
            get;
            set;
        }

        /// <summary>
        /// 文本30
        /// </summary>
        [DataMember]
        [Field("nvarchar029", DataType.String, false)]
        public string nvarchar029
        {
            get;
            set;
        }

        /// <summary>
        /// 文本31
        /// </summary>
        [DataMember]
        [Field("nvarchar030", DataType.String, false)]
        public string nvarchar030
        {
            get;
            set;
        }

        /// <summary>
        /// 文本32
        /// </summary>
        [DataMember]
        [Field("nvarchar031", DataType.String, false)]
        public string nvarchar031
        {
            get;
            set;
        }

        /// <summary>
        /// 文本33
        /// </summary>
        [DataMember]
        [Field("nvarchar032", DataType.String, false)]
        public string nvarchar032
        {
            get;
            set;
        }

        /// <summary>
        /// 文本34
        /// </summary>
        [DataMember]
        [Field("nvarchar033", DataType.String, false)]
        public string nvarchar033
        {
            get;
            set;
        }

        /// <summary>
        /// 文本35
        /// </summary>
        [DataMember]
        [Field("nvarchar034", DataType.String, false)]
        public string nvarchar034
        {
            // Last string slot. There are thirty-five, nvarchar000 to nvarchar034, and no property
            // exists for a thirty-sixth text value.
            get;
            set;
        }

        /// <summary>
        /// 数字1
        /// </summary>
        [DataMember]
        [Field("decimal000", DataType.Decimal, false)]
        public decimal? decimal000
        {
            // The numeric slots are decimal?, so null means no value and differs from 0. The Field
            // attribute declares DataType.Decimal, enum value 7, not the enum's separate Currency
            // member, value 4.
            get;
            set;
        }

        /// <summary>
        /// 数字2
        /// </summary>
        [DataMember]
        [Field("decimal001", DataType.Decimal, false)]
        public decimal? decimal001
        {
            get;
            set;
        }

        /// <summary>
        /// 数字3
        /// </summary>
        [DataMember]
        [Field("decimal002", DataType.Decimal, false)]
        public decimal? decimal002
        {
            get;
            set;
        }

        /// <summary>
        /// 数字4
        /// </summary>
        [DataMember]
        [Field("decimal003", DataType.Decimal, false)]
        public decimal? decimal003
        {
            get;
            set;
        }

        /// <summary>
        /// 数字5
        /// </summary>
        [DataMember]
        [Field("decimal004", DataType.Decimal, false)]
        public decimal? decimal004
        {
            get;
            set;
        }

        /// <summary>
        /// 数字6
        /// </summary>
        [DataMember]
        [Field("decimal005", DataType.Decimal, false)]
        public decimal? decimal005
        {
            // Arithmetic on these nullable slots is lifted: decimal005 + decimal006 is null when
            // either side is null. Coalesce each slot to 0 first if a blank should count as zero.
            get;
            set;
        }

        /// <summary>
        /// 数字7
        /// </summary>
        [DataMember]
        [Field("decimal006", DataType.Decimal, false)]
        public decimal? decimal006
        {
            get;
            set;
        }

        /// <summary>
        /// 数字8
        /// </summary>
        [DataMember]
        [Field("decimal007", DataType.Decimal, false)]
        public decimal? decimal007
        {
            get;
            set;
        }

        /// <summary>
        /// 数字9
        /// </summary>
        [DataMember]
        [Field("decimal008", DataType.Decimal, false)]
        public decimal? decimal008
        {
            get;
            set;
        }

        /// <summary>
        /// 数字10
        /// </summary>
        [DataMember]
        [Field("decimal009", DataType.Decimal, false)]
        public decimal? decimal009
        {
            get;
            set;
        }

        /// <summary>
        /// 数字11
        /// </summary>
        [DataMember]
        [Field("decimal010", DataType.Decimal, false)]
        public decimal? decimal010
        {
            get;
            set;
        }

        /// <summary>
        /// 数字12
        /// </summary>
        [DataMember]
        [Field("decimal011", DataType.Decimal, false)]
        public decimal? decimal011
        {
            get;
            set;
        }

        /// <summary>
        /// 数字13
        /// </summary>
        [DataMember]
        [Field("decimal012", DataType.Decimal, false)]
        public decimal? decimal012
        {
            get;
            set;
        }

        /// <summary>
        /// 数字14
        /// </summary>
        [DataMember]
        [Field("decimal013", DataType.Decimal, false)]
        public decimal? decimal013
        {
            get;
            set;
        }

        /// <summary>
        /// 数字15
        /// </summary>
        [DataMember]
        [Field("decimal014", DataType.Decimal, false)]
        public decimal? decimal014
        {
            // Number 15 in the summaries. Written as decimal014 ?? 0, an empty slot adds nothing
            // to a total; for example, null plus 2.5 then gives 2.5.
            get;
            set;
        }

        /// <summary>
        /// 数字16
        /// </summary>
        [DataMember]
        [Field("decimal015", DataType.Decimal, false)]
        public decimal? decimal015
        {
            get;
            set;
        }

        /// <summary>
        /// 数字17
        /// </summary>
        [DataMember]
        [Field("decimal016", DataType.Decimal, false)]
        public decimal? decimal016
        {
            get;
            set;
        }

        /// <summary>
        /// 数字18
        /// </summary>
        [DataMember]
        [Field("decimal017", DataType.Decimal, false)]
        public decimal? decimal017
        {
            get;
            set;
        }

        /// <summary>
        /// 数字19
        /// </summary>
        [DataMember]
        [Field("decimal018", DataType.Decimal, false)]
        public decimal? decimal018
        {
            get;
            set;
        }

        /// <summary>
        /// 数字20
        /// </summary>
        [DataMember]
        [Field("decimal019", DataType.Decimal, false)]
        public decimal? decimal019
        {
            // Last numeric slot. There are twenty in all, decimal000 to decimal019, so number 20
            // in the summaries is suffix 019.
            get;
            set;
        }

        /// <summary>
        /// 布尔1
        /// </summary>
        [DataMember]
        [Field("bit000", DataType.Boolean, false)]
        public bool bit000
        {
            // The booleans are plain bool, unlike the nullable decimal and date slots. An unset
            // flag reads false and cannot be told apart from one cleared on purpose.
            get;
            set;
        }

        /// <summary>
        /// 布尔2
        /// </summary>
        [DataMember]
        [Field("bit001", DataType.Boolean, false)]
        public bool bit001
        {
            get;
            set;
        }

        /// <summary>
        /// 布尔3
        /// </summary>
        [DataMember]
        [Field("bit002", DataType.Boolean, false)]
        public bool bit002
        {
            get;
            set;
        }

        /// <summary>
        /// 布尔4
        /// </summary>
        [DataMember]
        [Field("bit003", DataType.Boolean, false)]
        public bool bit003
        {
            get;
            set;
        }

        /// <summary>
        /// 布尔5
        /// </summary>
        [DataMember]
        [Field("bit004", DataType.Boolean, false)]
        public bool bit004
        {
            // Last of the five flags, bit000 to bit004; no slot exists for a sixth boolean.
            get;
            set;
        }

        /// <summary>
        /// 日期1
        /// </summary>
        [DataMember]
        [Field("datetime000", DataType.DateTime, false)]
        public DateTime? datetime000
        {
            // Nullable, so an empty date reads null rather than DateTime.MinValue. The Field
            // attribute's DataType.DateTime matches the DateTime type beneath the nullable.
            get;
            set;
        }

        /// <summary>
        /// 日期2
        /// </summary>
        [DataMember]
        [Field("datetime001", DataType.DateTime, false)]
        public DateTime? datetime001
        {
            get;
            set;
        }

        /// <summary>
        /// 日期3
        /// </summary>
        [DataMember]
        [Field("datetime002", DataType.DateTime, false)]
        public DateTime? datetime002
        {
            // Subtracting two of these nullable dates yields a TimeSpan? that is null when either
            // date is empty, so an interval between datetime001 and datetime002 needs both to be
            // set.
            get;
            set;
        }

        /// <summary>
        /// 日期4
        /// </summary>
        [DataMember]
        [Field("datetime003", DataType.DateTime, false)]
        public DateTime? datetime003
        {
            get;
            set;
        }

        /// <summary>
        /// 日期5
        /// </summary>
        [DataMember]
        [Field("datetime004", DataType.DateTime, false)]
        public DateTime? datetime004
        {
            // Final date slot of five. Date 5 in the summary is suffix 004, the same zero-based
            // offset used by every slot family here.
            get;
            set;
        }

        /// <summary>
        /// 二进制1
        /// </summary>
        [DataMember]
        [Field("varbinary000", DataType.Binary, false)]
        public byte[] varbinary000
        {
            // An auto-property holding a byte array keeps the reference it is given. Changing the
            // array's contents after assignment also changes what this object holds.
            get;
            set;
        }

        /// <summary>
        /// 二进制2
        /// </summary>
        [DataMember]
        [Field("varbinary001", DataType.Binary, false)]
        public byte[] varbinary001
        {
            get;
            set;
        }

        /// <summary>
        /// 二进制3
        /// </summary>
        [DataMember]
        [Field("varbinary002", DataType.Binary, false)]
        public byte[] varbinary002
        {
            get;
            set;
        }

        /// <summary>
        /// 二进制4
        /// </summary>
        [DataMember]
        [Field("varbinary003", DataType.Binary, false)]
        public byte[] varbinary003
        {
            get;
            set;
        }

        /// <summary>
        /// 二进制5
        /// </summary>
        [DataMember]
        [Field("varbinary004", DataType.Binary, false)]
        public byte[] varbinary004
        {
            // Last binary slot of five. Like the other arrays it is null until assigned, so check
            // for null before reading Length.
            get;
            set;
        }
    }
}
