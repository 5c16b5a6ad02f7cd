/*
 * Searches commodities for mobile by keyword and price range, with paging from the command, and
 * returns whatever FetchResult UtilityManager.SelectCommodity produces. Classification, style and
 * sort settings are left at 0, null or empty. Any exception becomes a failed result with its
 * message.
 */
using ZalvoLio.Model;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using System;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取商品列表及分类。
    /// </summary>
    public class GetCommodityInfo : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                string keyWords = string.Empty;

                // keyWords is replaced only when the parameter exists and is not blank, and it
                // becomes null if the value is not a string.
                if (cmd.Parameters.ContainsKey("keyWords") && !string.IsNullOrWhiteSpace(cmd.Parameters["keyWords"].ToString()))
                {
                    keyWords = cmd.Parameters["keyWords"] as string;
                }

                #region 过滤价格
                double  minPrice = 0, maxPrice = 0;
                if (cmd.Parameters.ContainsKey("MinPrice") && !string.IsNullOrWhiteSpace(cmd.Parameters["MinPrice"].ToString()))
                {
                    minPrice = Convert.ToDouble(cmd.Parameters["MinPrice"]);
                   
                }
                if (cmd.Parameters.ContainsKey("MaxPrice") && !string.IsNullOrWhiteSpace(cmd.Parameters["MaxPrice"].ToString()))
                {
                    maxPrice = Convert.ToDouble(cmd.Parameters["MaxPrice"]);
                }
                #endregion

                ProductSearchFilter filter = new ProductSearchFilter()
                {
                    Classification1 = 0,
                    Classification2 = 0,
                    Classification3 = 0,
                    CoObjectA = null,
                    CoObjectATypeID = null,
                    Keywords = keyWords,
                    MinPrice = minPrice,
                    MaxPrice = maxPrice,
                    StyleTypeId = null,
                    ExceludeTypeIds = "",
                    SortFields = null
                };
                // PageIndex and PageSize come straight from the command and are not checked here.
                return UtilityManager.SelectCommodity(CurrentUser, filter, cmd.PageIndex, cmd.PageSize);
            }
            catch (Exception ex)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }
            
        }
    }
}
