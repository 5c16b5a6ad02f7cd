/*
 * Returns the current user's personal groups of one type as entities built from ID and name,
 * followed by one extra entity with ID -1.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll

{
    /// <summary>
    /// 个人分组列表
    /// </summary>
    public class GetPersonalGroupList : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson"></param>
        /// <returns></returns>
        public override FetchResult Excute(string cmdJson)
        {
            var jsonCmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

            CommonPersonalGroupType groupTypeParam = CommonPersonalGroupType.Customer;

            // GroupType defaults to Customer. A given value is parsed by enum name or number, and
            // an unknown name throws; this method has no catch.
            if (jsonCmd.Parameters.ContainsKey("GroupType") && !string.IsNullOrWhiteSpace(jsonCmd.Parameters["GroupType"].ToString()))
            {
                groupTypeParam = (CommonPersonalGroupType)Enum.Parse(typeof(CommonPersonalGroupType), jsonCmd.Parameters["GroupType"] as string);
            }

            var groupManager = new CommonPersonalGroupManager(CurrentUser);
            var groupListResult = groupManager.GetList(groupTypeParam);

            // RowCount is taken before the extra -1 entry is appended, so three groups give a
            // RowCount of 3 and four entities.
            var bllResult = new FetchResult()
                {
                    IsSuccess = true,
                    RowCount = groupListResult.List.Count,
                    Entities = groupListResult.List.Select(item => (object)new h<int?,string>(item.ID, item.GroupName)).ToList(),
                };
            ((List<object>)bllResult.Entities).Add(new h<int, string> (-1,"全部"));
            return bllResult;
        }


    }
}
