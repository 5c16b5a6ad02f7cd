/*
 * Turns a source document type into its Chinese display label, with the string and nullable-enum
 * overloads both funnelling into the int overload. Each input that is not one of the five listed
 * enum values, including null, blank or non-numeric text, ends on the manual-creation label.
 */
namespace ZalvoLio.Model
{
    /// <summary>
    /// 往来单位产品记录枚举管理
    /// </summary>
    public class InterunitProductEnumManage
    {
        /// <summary>
        /// 根据来源单据类型，获取单据类型名
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetSourceTypeName(int value)
        {
            switch (value)
            {
                case (int)InterunitProductSourceType.Service:
                    return "服务";
                case (int)InterunitProductSourceType.Sales:
                    return "交易";
                case (int)InterunitProductSourceType.Creator:
                    return "手工创建";
                case (int)InterunitProductSourceType.Fee:
                    return "收费单";
                case (int)InterunitProductSourceType.Contract:
                    return "合同";
                // Unknown numbers share Creator's label, so this text cannot tell an unlisted
                // value from manual creation.
                default:
                    return "手工创建";
            }
        }

        /// <summary>
        /// 根据来源单据类型，获取单据类型名
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetSourceTypeName(InterunitProductSourceType? type)
        {
            // A null type returns the manual-creation label without reaching the int overload.
            if (!type.HasValue)
                return "手工创建";
            return GetSourceTypeName((int)type.Value);
        }

        /// <summary>
        /// 根据来源单据类型，获取单据类型名
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetSourceTypeName(string value)
        {
            int intValue = -1;
            // Both "abc" and "   " return the manual-creation label here, before any enum lookup.
            if (string.IsNullOrWhiteSpace(value) || !int.TryParse(value, out intValue))
                return "手工创建";
            return GetSourceTypeName(intValue);
        }
    }
}
