/*
 * Maps service product-detail fields onto the product module's field names and a fixed display
 * order, and reads detail-table values by field key. Three static tables drive this: the order
 * list, the subset whose names come from the product system template, and a map from CoTableField
 * keys to detail columns. SetProductFiledNames fills names and SortOrder. SortCoTempleate can then
 * serve as a Comparison to sort the list by that order.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManager
    {
        // 服务商品明细字段的顺序（TAG_Service_Commodity_ 之后的部分）
        private static readonly string[] ProductFieldOrder = { "SerialNumber", "Name", "Qty", "Price", "Sum", "Discount", "DiscountPrice", "DiscountSum",
            "TaxRate", "TaxPrice", "TaxSum", "Tax", "Field1", "Classification1", "Unit", "Note", "Num1", "Num2", "Num3", "Date1", "Date2",
            "Text1", "Text2", "Text3", "Text4", "Text5" };

        // 取商品系统模板名称的字段
        private static readonly string[] ProductNamedFields = { "SerialNumber", "Name", "Price", "Field1", "Classification1", "Unit" };

        // 明细字段（CoTableField）对应的商品明细列
        private static readonly Dictionary<string, string> ProductDetailColumns = new Dictionary<string, string> {
            { "Commodity_SerialNumber", "SerialNumber" }, { "Commodity_Name", "Name" }, { "Commodity_Qty", "Amount" }, { "Commodity_Price", "Price" },
            { "Commodity_Sum", "TotalPrice" }, { "Commodity_Discount", "discount" }, { "Commodity_DiscountPrice", "discountPrice" },
            { "Commodity_DiscountSum", "discountSum" }, { "Commodity_TaxRate", "TaxRate" }, { "Commodity_TaxPrice", "TaxPrice" },
            { "Commodity_TaxSum", "TaxSum" }, { "Commodity_Tax", "Tax" }, { "Commodity_Num1", "Num1" }, { "Commodity_Num2", "Num2" },
            { "Commodity_Num3", "Num3" }, { "Commodity_Date1", "Date1" }, { "Commodity_Date2", "Date2" }, { "Commodity_Text1", "Text1" },
            { "Commodity_Text2", "Text2" }, { "Commodity_Text3", "Text3" }, { "Commodity_Text4", "Text4" }, { "Commodity_Text5", "Text5" },
            { "Commodity_Field1", "Field1" }, { "Commodity_Classification1", "Classification1Name" }, { "Commodity_Unit", "Unit" },
            { "Commodity_Note", "Summary" } };

        /// <summary>
        /// 设置商品字段名称（取商品系统模板的名称）和顺序
        /// </summary>
        public List<ConstDefineCustomSettingInfo> SetProductFiledNames(List<ConstDefineCustomSettingInfo> detailFileds)
        {
            // A null or empty list is returned as is, without a template lookup.
            if (detailFileds == null || detailFileds.Count == 0)
            {
                return detailFileds;
            }
            // Keys are built by upper-casing each named field, for example
            // TAG_COMMODITY_SERIALNUMBER. They are all requested from product template 1 in one
            // call.
            List<string> keys = new List<string>();
            foreach (string name in ProductNamedFields)
            {
                keys.Add("TAG_COMMODITY_" + name.ToUpper());
            }
            Dictionary<string, string> names = new TemplateFieldManager(CurrentUserInfo).GetFieldNameDicts(new FieldTemplateFilterBase()
                { CobjectType = CrmBizObjectType.Product, TemplateId = 1, FieldTemplateKeyType = FieldTemplateKeyType.CoTableField }, keys);
            // With no names returned, the list is left untouched, so SortOrder is not set either.
            if (names == null || names.Count == 0)
            {
                return detailFileds;
            }
            foreach (ConstDefineCustomSettingInfo item in detailFileds)
            {
                // The suffix after TAG_Service_Commodity_ gives the position, matched
                // case-sensitively. For example, TAG_Service_Commodity_Price gives index 3 and
                // SortOrder 4.
                int index = System.Array.IndexOf(ProductFieldOrder, (item.TagObjectName ?? "").Replace("TAG_Service_Commodity_", ""));
                // Unknown suffixes give -1 and are skipped. Tags without the prefix are also
                // skipped, even if the bare name matches an entry, such as a tag of just Price.
                if (index < 0 || !(item.TagObjectName ?? "").StartsWith("TAG_Service_Commodity_"))
                {
                    continue;
                }
                string key = "TAG_COMMODITY_" + ProductFieldOrder[index].ToUpper();
                // Only the six named fields take a display name from the template, and the others
                // keep their current value.
                if (System.Array.IndexOf(ProductNamedFields, ProductFieldOrder[index]) >= 0)
                {
                    // The indexer expects every requested key to be present and throws if
                    // GetFieldNameDicts left one out.
                    item.TagObjectValue = names[key];
                }
                // Every recognized field gets a 1-based position, including those whose name is
                // unchanged.
                item.SortOrder = index + 1;
            }
            return detailFileds;
        }

        /// <summary>
        /// 对商品设置的字段进行排序（无顺序的按 0）
        /// </summary>
        public int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            // Missing orders are written back as 0 onto the items themselves, so comparing changes
            // its arguments and such items sort first.
            if (!a.SortOrder.HasValue)
            {
                a.SortOrder = 0;
            }
            if (!b.SortOrder.HasValue)
            {
                b.SortOrder = 0;
            }
            // Items with equal orders compare as 0, so their relative order depends on the sort
            // used.
            return a.SortOrder.Value.CompareTo(b.SortOrder.Value);
        }

        /// <summary>
        /// 商品明细第 index 行中 coTableField 对应列的值；未知字段为空串
        /// </summary>
        private string GetDetailTableValue(string coTableField, int index, List<DataRow> list)
        {
            string column;
            // Unknown or null keys give an empty string. A known key reads the mapped column from
            // row index; for example, Commodity_Qty reads Amount and Commodity_Note reads Summary.
            // index must be within list, and the column must exist in that row.
            return ProductDetailColumns.TryGetValue(coTableField ?? "", out column) ? list[index][column].ToString() : "";
        }
    }
}
