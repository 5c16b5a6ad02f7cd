/*
 * Supplies the extra fields offered for a sales register export, chosen by product type.
 * GetERPFields maps each of four product types to one of four builder methods and returns null for
 * any other type, so callers must check for null. Each builder returns a newly built list on every
 * call, so a caller can change or reorder it without affecting later calls. Every entry is marked
 * as a main field and carries a display text, a field key in Value and an input type.
 */
using System.Collections.Generic;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Config;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// Derives from OrderDB, though the field lists below are built in memory and never read the
    /// database.
    /// </summary>
    public class ExportFieldSet :OrderDB
    {
        public List<ErpFieldInfo> GetERPFields(GraspProductType ptype)
        {
            // A8 and V3 get the seven-field lists; CH9 and K3 get the three-field lists.
            if (ptype == GraspProductType.A8)
            {
                return GetA8Fields();
            }
            else if(ptype ==GraspProductType.V3)
            {
                return GetV3Fields();
            }
            else if (ptype == GraspProductType.CH9)
            {
                return GetHHFields();
            }
            else if (ptype == GraspProductType.K3)
            {
                return GetCMField();
            }
            // Reached for any product type not matched above; no empty list is substituted.
            return null;
        }

        /// <summary>
        /// Returns the same three entries as GetHHFields: a date input keyed Date and two text
        /// inputs keyed Summary and comment, the last with a lowercase key.
        /// </summary>
        public List<ErpFieldInfo> GetCMField()
        {
             return new List<ErpFieldInfo>
            {
                new ErpFieldInfo { Text = "交货日期", Value = "Date", IsMain = true, FieldType = FormFieldShowType.TextDate },
                new ErpFieldInfo { Text = "摘要", Value = "Summary", IsMain = true, FieldType = FormFieldShowType.Text },
                new ErpFieldInfo { Text = "附加说明", Value = "comment", IsMain = true, FieldType = FormFieldShowType.Text }
            };
        }

        public List<ErpFieldInfo> GetHHFields()
        {
            return new List<ErpFieldInfo> { 
                new ErpFieldInfo { Text = "交货日期", Value = "Date", IsMain = true, FieldType = FormFieldShowType.TextDate },
                new ErpFieldInfo { Text = "摘要", Value = "Summary", IsMain = true, FieldType = FormFieldShowType.Text },
                new ErpFieldInfo { Text = "附加说明", Value = "comment", IsMain = true, FieldType = FormFieldShowType.Text }};
        }

        /// <summary>
        /// Seven entries: ReachDate is the only date input and GoodsNumber the only numeric one,
        /// and the rest are plain text.
        /// </summary>
        public List<ErpFieldInfo> GetA8Fields()
        {
            return new List<ErpFieldInfo> { 
                new ErpFieldInfo { IsMain = true,Text = "交货时间", Value = "ReachDate", FieldType = FormFieldShowType.TextDate },
                new ErpFieldInfo { IsMain = true,Text = "承运单位", Value = "Tel" ,FieldType =FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true ,Text = "物件数量", Value = "GoodsNumber",FieldType=FormFieldShowType.TextNumeric},
                new ErpFieldInfo { IsMain = true ,Text = "包装方式", Value = "PackWay" ,FieldType=FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true ,Text = "运单号", Value = "WayBillcode" ,FieldType =FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true ,Text = "说明", Value = "Explain",FieldType = FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true,Text = "摘要", Value = "Comment" ,FieldType =FormFieldShowType.Text},
            };
        }

        /// <summary>
        /// Same seven keys, texts and input types as GetA8Fields, but ReachDate comes last instead
        /// of first, so anything that depends on list order sees a different layout.
        /// </summary>
        public List<ErpFieldInfo> GetV3Fields()
        {
            return new List<ErpFieldInfo> { 
                new ErpFieldInfo { IsMain = true,Text = "承运单位", Value = "Tel" ,FieldType =FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true ,Text = "物件数量", Value = "GoodsNumber",FieldType=FormFieldShowType.TextNumeric},
                new ErpFieldInfo { IsMain = true ,Text = "包装方式", Value = "PackWay" ,FieldType=FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true ,Text = "运单号", Value = "WayBillcode" ,FieldType =FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true ,Text = "说明", Value = "Explain",FieldType = FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true,Text = "摘要", Value = "Comment" ,FieldType =FormFieldShowType.Text},
                new ErpFieldInfo { IsMain = true,Text = "交货时间", Value = "ReachDate", FieldType = FormFieldShowType.TextDate }
            };
        }

       
    }
}
