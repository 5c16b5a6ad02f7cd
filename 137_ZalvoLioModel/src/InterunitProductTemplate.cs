namespace ZalvoLio.Model
{
    /// <summary>
    /// 移动端接口返回数据  -[CRMIMInterunitProduct]
    /// </summary>
    public class InterunitProductTemplate
    {
        /// <summary>
        /// 往来单位类型
        /// </summary>
        public const string TAG_InterunitProduct_InterunitTypeID = "TAG_InterunitProduct_InterunitTypeID";

        /// <summary>
        /// 产品类型
        /// </summary>
        public const string TAG_InterunitProduct_ProductTypeID = "TAG_InterunitProduct_ProductTypeID";

        /// <summary>
        /// 产品规格
        /// </summary>
        public const string TAG_InterunitProduct_Standard = "TAG_InterunitProduct_Standard";

        /// <summary>
        /// 产品型号
        /// </summary>
        public const string TAG_InterunitProduct_Model = "TAG_InterunitProduct_Model";

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public const string TAG_InterunitProduct_SourceType = "TAG_InterunitProduct_SourceType";

        /// <summary>
        /// 产品SN码
        /// </summary>
        public const string TAG_InterunitProduct_SN = "TAG_InterunitProduct_SN";

        /// <summary>
        /// 购买时间
        /// </summary>
        public const string TAG_InterunitProduct_BuyTime = "TAG_InterunitProduct_BuyTime";

        /// <summary>
        /// 数量
        /// </summary>
        public const string TAG_InterunitProduct_ProductCount = "TAG_InterunitProduct_ProductCount";

        /// <summary>
        /// 采购金额
        /// </summary>
        public const string TAG_InterunitProduct_BuyMoney = "TAG_InterunitProduct_BuyMoney";

        /// <summary>
        /// 保修起始时间
        /// </summary>
        public const string TAG_InterunitProduct_GuaranteeBeginTime = "TAG_InterunitProduct_GuaranteeBeginTime";

        /// <summary>
        /// 消耗周期
        /// </summary>
        public const string TAG_InterunitProduct_ConsumptionCycle = "TAG_InterunitProduct_ConsumptionCycle";

        /// <summary>
        /// 备注
        /// </summary>
        public const string TAG_InterunitProduct_Remark = "TAG_InterunitProduct_Remark";

        /// <summary>
        /// 短文本1
        /// </summary>
        public const string TAG_InterunitProduct_ShortText1 = "TAG_InterunitProduct_ShortText1";

        /// <summary>
        /// 短文本2
        /// </summary>
        public const string TAG_InterunitProduct_ShortText2 = "TAG_InterunitProduct_ShortText2";

        /// <summary>
        /// 短文本3
        /// </summary>
        public const string TAG_InterunitProduct_ShortText3 = "TAG_InterunitProduct_ShortText3";

        /// <summary>
        /// 短文本4
        /// </summary>
        public const string TAG_InterunitProduct_ShortText4 = "TAG_InterunitProduct_ShortText4";

        /// <summary>
        /// 短文本5
        /// </summary>
        public const string TAG_InterunitProduct_ShortText5 = "TAG_InterunitProduct_ShortText5";

        /// <summary>
        /// 下拉框1
        /// </summary>
        public const string TAG_InterunitProduct_Combox1 = "TAG_InterunitProduct_Combox1";

        /// <summary>
        /// 下拉框2
        /// </summary>
        public const string TAG_InterunitProduct_Combox2 = "TAG_InterunitProduct_Combox2";

        /// <summary>
        /// 长文本1
        /// </summary>
        public const string TAG_InterunitProduct_LongText1 = "TAG_InterunitProduct_LongText1";

        /// <summary>
        /// 长文本2
        /// </summary>
        public const string TAG_InterunitProduct_LongText2 = "TAG_InterunitProduct_LongText2";

        /// <summary>
        /// 长文本3
        /// </summary>
        public const string TAG_InterunitProduct_LongText3 = "TAG_InterunitProduct_LongText3";

        /// <summary>
        /// 长文本4
        /// </summary>
        public const string TAG_InterunitProduct_LongText4 = "TAG_InterunitProduct_LongText4";

        /// <summary>
        /// 长文本5
        /// </summary>
        public const string TAG_InterunitProduct_LongText5 = "TAG_InterunitProduct_LongText5";

        /// <summary>
        /// 数字1
        /// </summary>
        public const string TAG_InterunitProduct_NumberBox1 = "TAG_InterunitProduct_NumberBox1";

        /// <summary>
        /// 数字2
        /// </summary>
        public const string TAG_InterunitProduct_NumberBox2 = "TAG_InterunitProduct_NumberBox2";

        /// <summary>
        /// 数字3
        /// </summary>
        public const string TAG_InterunitProduct_NumberBox3 = "TAG_InterunitProduct_NumberBox3";

        /// <summary>
        /// 数字4
        /// </summary>
        public const string TAG_InterunitProduct_NumberBox4 = "TAG_InterunitProduct_NumberBox4";

        /// <summary>
        /// 数字5
        /// </summary>
        public const string TAG_InterunitProduct_NumberBox5 = "TAG_InterunitProduct_NumberBox5";

        /// <summary>
        /// 日期时间1
        /// </summary>
        public const string TAG_InterunitProduct_DatetimeBox1 = "TAG_InterunitProduct_DatetimeBox1";

        /// <summary>
        /// 日期时间2
        /// </summary>
        public const string TAG_InterunitProduct_DatetimeBox2 = "TAG_InterunitProduct_DatetimeBox2";

        /// <summary>
        /// 售后/保修政策
        /// </summary>
        public const string TAG_InterunitProduct_IsAfterSales = "TAG_InterunitProduct_IsAfterSales";

    }
}
