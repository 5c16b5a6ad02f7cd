/*
 * Runs a full-text search for the mobile client. Keywords are validated, and the comma-separated
 * object type codes are rewritten into quoted database names.
 * FullQueryProvider.MobileQueryAllResourceList then returns one page of results with a total
 * count. Each result's content goes through FullIndexTools.FullIndexKeywords and gets its
 * creator's head picture, looked up once per creator, while validation failures and other
 * exceptions become a failed result with the message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.SalesManage;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Dict;
using System.Web;

namespace ZalvoLio.Mobile.Bll

{
    /// <summary>
    /// 通过搜索关键词搜索，并返回结果
    /// </summary>
    public class MobileFullSearch : BllBase
    {


        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson"></param>
        /// <returns></returns>
        public override FetchResult Excute(string cmdJson)
        {                       

            try
            {
                var jsonCmd = JsonConvert.DeserializeObject<CmdFilter<FullSearchFilter>>(cmdJson);
                if (jsonCmd.Filter.KeyWords == null) { throw new Exception("搜索关键词为空"); }
                //关键词验证
                foreach (string keyword in jsonCmd.Filter.KeyWords) {
                    // Every keyword must be non-blank and at least two characters long: "ab"
                    // passes, but "a" stops the whole search.
                    if (string.IsNullOrWhiteSpace(keyword)) { throw new Exception("搜索关键词为空，无法搜索"); }
                    if (keyword.Length < 2) {
                        throw new Exception("搜索关键词不能小于两个字，无法搜索");
                    }
                }

                FullQueryProvider fullQuery = new FullQueryProvider(CurrentUser);

                //处理检索业务类型
                List<string> cobjectTypeArr = new List<string>();
                // CobjectType arrives as numeric codes such as "1,5". Each code is cast to
                // CrmBizObjectType, mapped by CrmBizObjectTypeDBMap and wrapped in single quotes,
                // and the joined list replaces the original string in the filter. A non-numeric
                // code throws here.
                foreach (string ct in jsonCmd.Filter.CobjectType.Split(',')) {
                    CrmBizObjectType cot = (CrmBizObjectType)(Convert.ToInt32(ct));
                    cobjectTypeArr.Add("'"+CrmBizObjectTypeDBMap.ToDBString(cot)+"'");
                }

                // Paging values are copied from the command into the filter that the query reads.
                jsonCmd.Filter.PageIndex = jsonCmd.PageIndex;
                jsonCmd.Filter.PageSize = jsonCmd.PageSize;
                jsonCmd.Filter.CobjectType = string.Join(",", cobjectTypeArr.ToArray());



                Tuple<List<MobileFullSearchResultInfo>, int> queryResult = fullQuery.MobileQueryAllResourceList(jsonCmd.Filter);

                if (queryResult == null)
                {
                    return new FetchResult() { IsSuccess = false, Msg = "关键词为空" };
                }
                else
                {
                    if (queryResult.Item1 != null)
                    {
                        // dictHeadPic caches the picture per creator, so only the first result of
                        // each creator triggers an annex lookup. annexFilter is reused, and only
                        // its CobjectTypeID changes per lookup.
                        Dictionary<string, string> dictHeadPic = new Dictionary<string, string>();

                        AnnexManager annexManager = new AnnexManager(this.CurrentUser);
                        AnnexFilter annexFilter = new AnnexFilter();
                        annexFilter.CobjectType = CrmBizObjectType.SysUser;

                        foreach (MobileFullSearchResultInfo m in queryResult.Item1)
                        {
                            m.Content = FullIndexTools.FullIndexKeywords(m.Content, jsonCmd.Filter.KeyWords);


                            if (dictHeadPic.ContainsKey(m.CreatorTypeID))//填写微信用户头像地址
                            {
                                m.CreatorHeadPicture = dictHeadPic[m.CreatorTypeID];
                            }
                            else
                            {
                                annexFilter.CobjectTypeID = m.CreatorTypeID;
                                List<AnnexInfo> headPic = annexManager.GetList(annexFilter, true);
                                // The first annex's FilePath is used when it exists and is
                                // non-blank; otherwise the default no-photo image path is used.
                                m.CreatorHeadPicture = headPic != null && headPic.Count > 0 && string.IsNullOrWhiteSpace(headPic[0].FilePath) == false
                                                            ? headPic[0].FilePath
                                                            : "/Resources/imgs/nophoto_weixin_single.png";

                                dictHeadPic.Add(m.CreatorTypeID, m.CreatorHeadPicture);
                            }
                        }

                        // RowCount is the total from Item2, not the number of results on this
                        // page.
                        return new FetchResult() { IsSuccess = true, RowCount = queryResult.Item2, Entities = new List<object>(queryResult.Item1) };
                    }
                    else
                    {
                        return new FetchResult() { IsSuccess = false, Msg = "没有搜索结果" };
                    }
                }


            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }

    }
}
