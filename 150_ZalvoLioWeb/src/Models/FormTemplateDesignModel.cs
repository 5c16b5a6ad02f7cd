/*
 * Plain data holders for form templates. ProductTemplateModel carries one product record with
 * every value kept as a string. FormTemplateDesignModel pairs a list of form fields with design
 * HTML.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Models
{
    #region 产品模板模型

    /// <summary>
    /// Marked serializable so the runtime serializers accept it. Every member is a string,
    /// including prices, dates and rounds, so no type or format checking happens here.
    /// </summary>
    [Serializable]
    public class ProductTemplateModel
    {
        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public string Price { get; set; }
        public string Description { get; set; }
        public string Classification1Name { get; set; }
        public string Classification2Name { get; set; }
        public string Classification3Name { get; set; }
        /// <summary>
        /// Field1 to Field15 are generic slots whose meaning this class does not define.
        /// </summary>
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        public string Field4 { get; set; }
        public string Field5 { get; set; }
        public string CreateDate { get; set; }
        public string ModifyDate { get; set; }
        public string CostsPrice { get; set; }
        public string Field6 { get; set; }
        public string Field7 { get; set; }
        public string Field8 { get; set; }
        public string Field9 { get; set; }
        public string Field10 { get; set; }
        public string Field11 { get; set; }
        public string Field12 { get; set; }
        public string Field13 { get; set; }
        public string Field14 { get; set; }
        public string Field15 { get; set; }
        public string CostRound { get; set; }
        public string FreeRepairRound { get; set; }
        public string Style { get; set; }
        public string FreeRepairUnit { get; set; }
        public string CostUnit { get; set; }
        public string Department { get; set; }
    }

    #endregion

    /// <summary>
    /// Holds no logic. Both properties stay null until they are set.
    /// </summary>
    public class FormTemplateDesignModel
    {
        public List<FormField> FormFieldsList { get; set; }
        public string DesignHtml { get; set; }
    }
}
