/*
 * Static lookup tables filled once by the static constructor. They hold the module display names
 * in feature-id order and a map from product name to the three-digit code at the start of a key's
 * serial. DogInfo searches the map by value, so each code must stay unique. DogInfo and FrmMain
 * both fetch the module product's code by its exact name key, so that entry must stay present or
 * the indexer throws.
 */
using System.Collections.Generic;

namespace AladdinDogCheck
{
    class ProdutInfo
    {
        /// <summary>
        /// 模块描述
        /// </summary>
        public static string[] MoudleName;

        /// <summary>
        /// 产品号字典
        /// </summary>
        public static Dictionary<string, string> ProductinDit;

        static ProdutInfo()
        {
            // Thirteen names, one per SoftWareMoudle member; index i names the module with feature
            // id i + 1.
            MoudleName = new string[13];
            MoudleName[0] = "日程";
            MoudleName[1] = "目标";
            MoudleName[2] = "客户";
            MoudleName[3] = "销售";
            MoudleName[4] = "服务";
            MoudleName[5] = "活动";
            MoudleName[6] = "费用";
            MoudleName[7] = "合同";
            MoudleName[8] = "报价";
            MoudleName[9] = "工作流";
            MoudleName[10] = "自定义报表";
            MoudleName[11] = "公司平台";
            MoudleName[12] = "车辆会议室办公用品";
            //产品号 以及 对应产品名称
            ProductinDit = new Dictionary<string, string>();
            // Each entry maps a product name to the three-digit code compared with the first three
            // characters of the serial.
            ProductinDit.Add("任我行协同CRM", "714");
            ProductinDit.Add("任我行CRM模块产品", "716");
            ProductinDit.Add("管家婆CRM标准版", "712");
            ProductinDit.Add("管家婆CRM大众版", "731");
            ProductinDit.Add("管家婆CRM企业版", "711");
            ProductinDit.Add("任我行协同CRM（10周年IT专版）", "718");
            ProductinDit.Add("任我行局外管理ECT", "715");
            ProductinDit.Add("任我行协同OA", "719");
            ProductinDit.Add("任我行协同CRM大众S", "732");
            ProductinDit.Add("任我行协同CRM精华版", "717");
        }


    }
}
