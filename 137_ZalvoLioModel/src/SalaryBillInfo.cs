namespace ZalvoLio.Model
{
    using System;
    using ZalvoLio.Common.DataReader;

    /// <summary>
    /// One payslip row. The thirty numeric columns are generic slots whose meaning comes from the
    /// template named in UseTemplateId and TemplateIdSnapshot.
    /// </summary>
    [Serializable]
    public class SalaryBillInfo
    {


        /// <summary>
        /// 内部ID
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// 人员编码
        /// </summary>
        public string EmployeeTypeId { get; set; }

        /// <summary>
        /// 人员姓名
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 工资年月
        /// </summary>
        public DateTime? SalaryTime { get; set; }

        /// <summary>
        /// 所使用的模板ID
        /// </summary>
        public int? UseTemplateId { get; set; }

        /// <summary>
        /// 所使用的模板ID快照
        /// </summary>
        public string TemplateIdSnapshot { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 自定义短文本字段1
        /// </summary>
        public string ShortText1 { get; set; }

        /// <summary>
        /// 自定义短文本字段2
        /// </summary>
        public string ShortText2 { get; set; }

        /// <summary>
        /// 自定义数值字段1
        /// </summary>
        public decimal? Number1 { get; set; }

        /// <summary>
        /// 自定义数值字段2
        /// </summary>
        public decimal? Number2 { get; set; }

        /// <summary>
        /// 自定义数值字段3
        /// </summary>
        public decimal? Number3 { get; set; }

        /// <summary>
        /// 自定义数值字段4
        /// </summary>
        public decimal? Number4 { get; set; }

        /// <summary>
        /// 自定义数值字段5
        /// </summary>
        public decimal? Number5 { get; set; }

        /// <summary>
        /// 自定义数值字段6
        /// </summary>
        public decimal? Number6 { get; set; }

        /// <summary>
        /// 自定义数值字段7
        /// </summary>
        public decimal? Number7 { get; set; }

        /// <summary>
        /// 自定义数值字段8
        /// </summary>
        public decimal? Number8 { get; set; }

        /// <summary>
        /// 自定义数值字段9
        /// </summary>
        public decimal? Number9 { get; set; }

        /// <summary>
        /// 自定义数值字段10
        /// </summary>
        public decimal? Number10 { get; set; }

        /// <summary>
        /// 自定义数值字段11
        /// </summary>
        public decimal? Number11 { get; set; }

        /// <summary>
        /// 自定义数值字段12
        /// </summary>
        public decimal? Number12 { get; set; }

        /// <summary>
        /// 自定义数值字段13
        /// </summary>
        public decimal? Number13 { get; set; }

        /// <summary>
        /// 自定义数值字段14
        /// </summary>
        public decimal? Number14 { get; set; }

        /// <summary>
        /// 自定义数值字段15
        /// </summary>
        public decimal? Number15 { get; set; }

        /// <summary>
        /// 自定义数值字段16
        /// </summary>
        public decimal? Number16 { get; set; }

        /// <summary>
        /// 自定义数值字段17
        /// </summary>
        public decimal? Number17 { get; set; }

        /// <summary>
        /// 自定义数值字段18
        /// </summary>
        public decimal? Number18 { get; set; }

        /// <summary>
        /// 自定义数值字段19
        /// </summary>
        public decimal? Number19 { get; set; }

        /// <summary>
        /// 自定义数值字段20
        /// </summary>
        public decimal? Number20 { get; set; }

        /// <summary>
        /// 自定义数值字段21
        /// </summary>
        public decimal? Number21 { get; set; }

        /// <summary>
        /// 自定义数值字段22
        /// </summary>
        public decimal? Number22 { get; set; }

        /// <summary>
        /// 自定义数值字段23
        /// </summary>
        public decimal? Number23 { get; set; }

        /// <summary>
        /// 自定义数值字段24
        /// </summary>
        public decimal? Number24 { get; set; }

        /// <summary>
        /// 自定义数值字段25
        /// </summary>
        public decimal? Number25 { get; set; }

        /// <summary>
        /// 自定义数值字段26
        /// </summary>
        public decimal? Number26 { get; set; }

        /// <summary>
        /// 自定义数值字段27
        /// </summary>
        public decimal? Number27 { get; set; }

        /// <summary>
        /// 自定义数值字段28
        /// </summary>
        public decimal? Number28 { get; set; }

        /// <summary>
        /// 自定义数值字段29
        /// </summary>
        public decimal? Number29 { get; set; }

        /// <summary>
        /// 自定义数值字段30
        /// </summary>
        public decimal? Number30 { get; set; }
    }
}
