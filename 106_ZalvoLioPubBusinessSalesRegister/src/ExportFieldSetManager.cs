/*
 * Supplies the list of extra sales-order fields that can be configured for export, chosen by the
 * value of GraspProductType. GetErpFields compares the type against four constants and hands off
 * to one private builder per type. Every builder returns a new list of ErpFieldInfo entries, each
 * with a display label (Text), a key (Value), a main-record flag (IsMain) and an input style
 * (FieldType). No state is shared, and nothing needs to be called first: each call builds its list
 * from literals. The class inherits OrderDbBase, but none of the members here open a database.
 */
using System.Collections.Generic;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// 销售登记数据导出业务方法
    /// </summary>
    public class ExportFieldSetManager : OrderDbBase
    {
        /// <summary>
        /// 根据ERP类型获取字段
        /// </summary>
        /// <param name="pType">ERP类型</param>
        /// <returns></returns>
        public List<ErpFieldInfo> GetErpFields(GraspProductType pType)
        {
            // The checks run in order and each one returns at once, so only one builder runs per
            // call; for example, V3 skips the A8 and HH branches and returns the seven-entry V3
            // list.
            if (pType == GraspProductType.A8)
            {
                return GetA8Fields();
            }
            
            if (pType == GraspProductType.HH )
            {
                return GetHHFields();
            }
            if (pType == GraspProductType.V3)
            {
                return GetV3Fields();
            }
            if (pType == GraspProductType.CMIT)
            {
                return GetCMField();
            }

            // Any type other than A8, HH, V3 and CMIT gives null rather than an empty list, so
            // callers must check for null before iterating.
            return null;
        }

        /// <summary>
        /// CM字段
        /// </summary>
        /// <returns></returns>
        private List<ErpFieldInfo> GetCMField()
        {
            // Builds three main-record fields: a date, then two plain-text fields; a new list is
            // built on each call, so a caller may change it freely.
            return new List<ErpFieldInfo>()
                       {
                           new ErpFieldInfo()
                               {
                                   // Value is the key the export side matches on, so its exact
                                   // spelling counts; here the keys are "Date", "Summary" and
                                   // lower-case "comment", while A8 and V3 use "ReachDate" and
                                   // capital "Comment".
                                   Text = "交货日期",
                                   Value = "Date",
                                   IsMain = true,
                                   FieldType = FormFieldShowType.TextDate
                               },
                           new ErpFieldInfo()
                               {
                                   Text = "摘要",
                                   Value = "Summary",
                                   IsMain = true,
                                   FieldType = FormFieldShowType.Text
                               },
                           new ErpFieldInfo()
                               {
                                   Text = "附加说明",
                                   Value = "comment",
                                   IsMain = true,
                                   FieldType = FormFieldShowType.Text
                               }
                       };
        }

        /// <summary>
        /// HHERP字段
        /// </summary>
        /// <returns></returns>
        private List<ErpFieldInfo> GetHHFields()
        {
            // Gives the same three entries as the CMIT list, with the same texts, keys, order and
            // field types; a change made to one list is not carried over to the other.
            return new List<ErpFieldInfo>()
                       {
                           new ErpFieldInfo()
                               {
                                   Text = "交货日期",
                                   Value = "Date",
                                   IsMain = true,
                                   FieldType = FormFieldShowType.TextDate
                               },
                           new ErpFieldInfo()
                               {
                                   Text = "摘要",
                                   Value = "Summary",
                                   IsMain = true,
                                   FieldType = FormFieldShowType.Text
                               },
                           new ErpFieldInfo()
                               {
                                   Text = "附加说明",
                                   Value = "comment",
                                   IsMain = true,
                                   FieldType = FormFieldShowType.Text
                               }
                       };
        }
        
        /// <summary>
        /// A8的字段
        /// </summary>
        /// <returns></returns>
        private List<ErpFieldInfo> GetA8Fields()
        {
            // Builds seven main-record fields, with ReachDate as the only date field and
            // GoodsNumber as the only numeric field; the rest are plain text.
            return new List<ErpFieldInfo>()
                       {
                           new ErpFieldInfo()
                               {
                                   // IsMain is true for all seven entries, so every A8 field
                                   // belongs to the order head and not to detail rows.
                                   IsMain = true,
                                   Text = "交货时间",
                                   Value = "ReachDate",
                                   FieldType = FormFieldShowType.TextDate,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "承运单位",
                                   Value = "Tel",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "物件数量",
                                   Value = "GoodsNumber",
                                   FieldType = FormFieldShowType.TextNumeric,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "包装方式",
                                   Value = "PackWay",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "运单号",
                                   Value = "WayBillcode",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "说明",
                                   Value = "Explain",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "摘要",
                                   Value = "Comment",
                                   FieldType = FormFieldShowType.Text,
                               },
                       };
        }

        /// <summary>
        /// V3
        /// </summary>
        /// <returns></returns>
        private List<ErpFieldInfo> GetV3Fields()
        {
            // Holds the same seven keys, labels and field types as the A8 list, but in a different
            // order: ReachDate comes last here and first there, so anything that relies on
            // position will differ between the two types.
            return new List<ErpFieldInfo>()
                       {
                           new ErpFieldInfo()
                               {
                                   // As in the A8 list, the label 承运单位 is stored under the key
                                   // "Tel"; consumers read the key as it stands.
                                   IsMain = true,
                                   Text = "承运单位",
                                   Value = "Tel",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "物件数量",
                                   Value = "GoodsNumber",
                                   FieldType = FormFieldShowType.TextNumeric,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "包装方式",
                                   Value = "PackWay",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "运单号",
                                   Value = "WayBillcode",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "说明",
                                   Value = "Explain",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "摘要",
                                   Value = "Comment",
                                   FieldType = FormFieldShowType.Text,
                               },
                           new ErpFieldInfo()
                               {
                                   IsMain = true,
                                   Text = "交货时间",
                                   Value = "ReachDate",
                                   FieldType = FormFieldShowType.TextDate,
                               },
                       };
        }
    }
}
